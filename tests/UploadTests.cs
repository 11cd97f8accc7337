/*
 * Xunit tests drive the upload screen through Play's scripted commands, then check the labels
 * recorded in GUI.Drawn and the files written under SaveFolder. Each test boots and loads
 * UploadConfig through OpenUploadScreen. One test points GameDB.Folder at a copied data folder
 * with a live connection file, which should leave only the warning box. Another presses buttons
 * and checks the per-model upload folders.
 */
using System.IO;
using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;

public class UploadTests : Play
{
    void OpenUploadScreen() { Boot(); Run("wait 1", "load UploadConfig", "wait 0.1"); }

    [Fact]
    public void DevSettingsShowTheButtons()
    {
        OpenUploadScreen();
        Assert.Contains("button: LayoutConfigData", GUI.Drawn);
        Assert.Contains("button: HairstyleConfigData", GUI.Drawn);
        Assert.DoesNotContain(GUI.Drawn, d => d.StartsWith("box:"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ALiveServerShowsOnlyTheWarningBox()
    {
        string shipped = GameDB.Folder, data = Path.Combine(SaveFolder, "Data");
        Directory.CreateDirectory(data);
        // Copy every shipped file so that only connection.json differs from the normal data.
        foreach (var f in Directory.GetFiles(shipped)) File.Copy(f, Path.Combine(data, Path.GetFileName(f)));
        File.WriteAllText(Path.Combine(data, "connection.json"), "{\"server\": \"live\", \"syncType\": \"OnDemand\"}");
        // Set before OpenUploadScreen, so the load sees the live connection file.
        GameDB.Folder = data;
        OpenUploadScreen();
        Assert.Equal(new[] { "box: Please switch server in connection file on dev \n AND syncType on OnDemand!\n It's not allowed upload on live server!!!" }, GUI.Drawn);
    }

    [Fact]
    public void AButtonUploadsEveryRowOfItsModel()
    {
        // On a 720-high screen, y 245 from the bottom is 475 from the top. That lies inside
        // 455..495, and x 250 lies inside 180..330.
        OpenUploadScreen();
        // LayoutConfigData's rectangle is (180, 455, 150, 40) from the top left; the touch's y counts from the bottom.
        Run("press 250 245", "release", "wait 0.1");
        var uploaded = Path.Combine(SaveFolder, "uploads", "layout_config", "Classroom.json");
        Assert.Equal("Classroom", Json.Read<LayoutConfigData>(File.ReadAllText(uploaded)).id);
        // One file here means one layout row was uploaded.
        Assert.Single(Directory.GetFiles(Path.Combine(SaveFolder, "uploads", "layout_config")));

        // HairstyleConfigData sits at (180, 995), below a 720-high screen: its rows go as well.
        Run("press 250 -295", "release", "wait 0.1");
        // y -295 is 1015 from the top, inside 995..1035, so an off-screen button still takes the
        // press.
        Assert.Equal(new[] { "Afro", "Bob", "Mohawk" }, Directory.GetFiles(Path.Combine(SaveFolder, "uploads", "hairstyle_config")).Select(Path.GetFileNameWithoutExtension).OrderBy(n => n));
        // A model whose button was never pressed gets no upload folder.
        Assert.False(Directory.Exists(Path.Combine(SaveFolder, "uploads", "text_config")));
        Assert.Empty(Engine.Errors);
    }
}
