/*
 * Boots from the Start scene and checks that the managers' initialization chain runs exactly once,
 * and that reloading Start does not run it again. It also checks that a rejected promise from one
 * step ends in KickOff's catch, which logs the rejection's message.
 */
using System;
using RSG;
using UnityEngine;
using Xunit;

public class BootTests : Play
{
    [Fact]
    public void StartRunsTheManagerChainToItsEnd()
    {
        Boot();
        Run("wait 1");
        Assert.True(Logged("GameConfig: False"));
        Assert.Equal(1, Count("Managers Initialized"));
        Assert.Empty(Engine.Errors);

        // Reloading the first scene keeps the managers: the chain does not run again.
        Engine.LoadScene("Start", false);
        Run("wait 1");
        Assert.Equal(1, Count("Managers Initialized"));
    }

    public class FailingStep : System.Reflection.DispatchProxy
    {
        /// <summary>
        /// Every call on the proxy returns a rejected RSG promise, so any IGUIManager step that
        /// KickOff awaits fails with "no windows".
        /// </summary>
        protected override object Invoke(System.Reflection.MethodInfo method, object[] args) { return Promise.Rejected(new Exception("no windows")); }
    }

    [Fact]
    public void AFailingStepEndsInCatch()
    {
        Boot();
        UnityEngine.Object.FindObjectOfType<KickOff>().GuiManager = System.Reflection.DispatchProxy.Create<IGUIManager, FailingStep>();
        Run("wait 1");
        Assert.True(Logged("[KickOff] Not properly Initialized! no windows"));
    }
}
