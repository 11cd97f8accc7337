// Stand-in for the publisher framework's modal popups: handles naming a Resources prefab, the
// modality manager that opens them as live objects (from the object pool when pooled) and closes
// them, the modal views on the popups, the back-button routing to the top popup, and the pool.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TabTale
{
    public enum IModalMaskType { Masked, NonMasked }

    public interface IModalHandle
    {
        string Path { get; }
        AppModalView AppModalView { get; }
        event Action OpenHandlerEvent;
        event Action CloseHandlerEvent;
    }

    /// <summary>A popup to open: its prefab path under Resources.</summary>
    public class AppModalHandle : IModalHandle
    {
        public AppModalHandle(string path, IModalMaskType maskType = IModalMaskType.Masked)
        {
            Path = path;
        }

        public string Path { get; private set; }
        /// <summary>The open popup's view; set before OpenHandlerEvent fires.</summary>
        public AppModalView AppModalView { get; internal set; }
        public event Action OpenHandlerEvent;
        public event Action CloseHandlerEvent;

        internal void Opened() { OpenHandlerEvent?.Invoke(); }
        internal void Closed() { CloseHandlerEvent?.Invoke(); }
    }

    /// <summary>A handle carrying data for the popup it opens (the view reads it from its AppModalView.Handle).</summary>
    public class AppModalHandle<T> : AppModalHandle
    {
        public AppModalHandle(string path, T data, IModalMaskType maskType = IModalMaskType.Masked) : base(path, maskType)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }

    public interface IModalityManager
    {
        /// <summary>True while an opened popup is still open.</summary>
        bool IsModalPresent { get; }
        /// <summary>Opens the handle's prefab now, on top of any open popup. closeOnBackButton: the back
        /// button closes it when its view does not handle the press; overlay: opened over another popup.</summary>
        void Add(AppModalHandle handle, bool closeOnBackButton = true, bool overlay = false);
        void Remove(IModalHandle handle);
    }

    public class ModalityManager : IModalityManager
    {
        class Entry { public AppModalHandle handle; public AppModalView view; public bool closeOnBack; }

        readonly List<Entry> open = new List<Entry>();

        [Inject]
        public ObjectPool objectPool { get; set; }

        List<Entry> Open
        {
            // A popup destroyed with its scene is no longer open.
            get { open.RemoveAll(e => e.view == null || !e.view.gameObject.activeInHierarchy); return open; }
        }

        public bool IsModalPresent { get { return Open.Count > 0; } }

        public void Add(AppModalHandle handle, bool closeOnBackButton = true, bool overlay = false)
        {
            GameObject go = objectPool.Take(handle.Path) ?? ObjectPool.Spawn(handle.Path, true);
            if (go == null)
            {
                Debug.LogError("ModalityManager: no prefab at Resources path " + handle.Path);
                return;
            }
            var view = go.GetComponent<AppModalView>() ?? go.AddComponent<AppModalView>();
            view.Handle = handle;
            view.manager = this;
            handle.AppModalView = view;
            open.Add(new Entry { handle = handle, view = view, closeOnBack = closeOnBackButton });
            handle.Opened();
        }

        /// <summary>Closes the handle's popup: back to the pool when pooled, else destroyed.</summary>
        public void Remove(IModalHandle handle)
        {
            var entry = open.FirstOrDefault(e => e.handle == handle);
            if (entry == null)
            {
                return;
            }
            open.Remove(entry);
            if (entry.view != null && !objectPool.Return(entry.view.gameObject))
            {
                Object.Destroy(entry.view.gameObject);
            }
            entry.handle.Closed();
        }

        /// <summary>The back-button service: the top popup's IBackButtonListener handles the press, else
        /// the popup closes when it was opened to close on back; false when no popup took it.</summary>
        public bool HandleBackButton()
        {
            var top = Open.LastOrDefault();
            if (top == null)
            {
                return false;
            }
            var listener = top.view.GetComponent<IBackButtonListener>();
            if (listener != null)
            {
                return listener.HandleBackButtonPress();
            }
            if (top.closeOnBack)
            {
                Remove(top.handle);
            }
            return top.closeOnBack;
        }
    }

    public interface IBackButtonListener
    {
        void SubscribeToBackButtonEvent();
        void UnSubscribeFromBackButtonEvent();
        bool HandleBackButtonPress();
    }

    /// <summary>The base of a popup's own view.</summary>
    public class BaseModalView : GameView
    {
    }

    /// <summary>The modal part of a popup: closing it closes the popup through its manager.</summary>
    public class AppModalView : GameView
    {
        internal IModalityManager manager;

        public AppModalHandle Handle { get; internal set; }

        public void Close()
        {
            if (manager != null && Handle != null)
            {
                manager.Remove(Handle);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    /// <summary>Inactive copies of Resources prefabs kept across scene loads for reuse, by path.</summary>
    public class ObjectPool
    {
        readonly Dictionary<string, List<GameObject>> pools = new Dictionary<string, List<GameObject>>();
        readonly Dictionary<GameObject, string> owners = new Dictionary<GameObject, string>();

        /// <summary>A copy of the prefab at the path, live (woken) or inactive until first shown.</summary>
        internal static GameObject Spawn(string path, bool active)
        {
            var asset = Resources.Load(path);
            var prefab = asset as GameObject ?? (asset as Component)?.gameObject;
            if (prefab == null)
            {
                return null;
            }
            bool was = prefab.activeSelf;
            prefab.SetActive(active && was);
            var go = Object.Instantiate(prefab);
            prefab.SetActive(was);
            return go;
        }

        public bool IsInPool(string path) { return pools.ContainsKey(path); }

        public void AddToPool(string path, int count)
        {
            if (!pools.ContainsKey(path))
            {
                pools[path] = new List<GameObject>();
            }
            for (int i = 0; i < count; i++)
            {
                var go = Spawn(path, false);
                if (go == null)
                {
                    Debug.LogWarning("ObjectPool: no prefab at Resources path " + path);
                    return;
                }
                Object.DontDestroyOnLoad(go);
                owners[go] = path;
                pools[path].Add(go);
            }
        }

        public void RemoveFromPool(string path)
        {
            if (!pools.TryGetValue(path, out var list))
            {
                return;
            }
            foreach (var go in owners.Where(o => o.Value == path).Select(o => o.Key).ToList())
            {
                owners.Remove(go);
                if (!go.activeSelf || list.Contains(go))
                {
                    Object.Destroy(go);
                }
            }
            pools.Remove(path);
        }

        /// <summary>Takes a pooled copy and shows it; null when none is free.</summary>
        internal GameObject Take(string path)
        {
            if (!pools.TryGetValue(path, out var list))
            {
                return null;
            }
            list.RemoveAll(g => g == null);
            var go = list.FirstOrDefault();
            if (go == null)
            {
                return null;
            }
            list.Remove(go);
            go.SetActive(true);
            return go;
        }

        /// <summary>Hides a pooled copy and puts it back; false when the object is not the pool's.</summary>
        internal bool Return(GameObject go)
        {
            if (!owners.TryGetValue(go, out var path) || !pools.ContainsKey(path))
            {
                return false;
            }
            go.SetActive(false);
            if (!pools[path].Contains(go))
            {
                pools[path].Add(go);
            }
            return true;
        }

        /// <summary>Hides the object and keeps it in the pool under its path (or its name).</summary>
        public void Release(GameObject go)
        {
            if (Return(go))
            {
                return;
            }
            string key = go.name;
            if (!pools.ContainsKey(key))
            {
                pools[key] = new List<GameObject>();
            }
            owners[go] = key;
            Return(go);
        }
    }
}
