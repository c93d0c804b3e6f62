using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartButton_ResetsThePlayerInTheSavedSkinAndShowsTapToPlay()
    {
        Scene scene = Play.Returning(false, ("ActualSkin", 3));
        scene.player.transform.position = new Vector3(4, -30, 0);

        scene.gameManager.StartGame();
        Play.Run(3.5f);

        Assert.Equal(new Vector3(0, 7, 0), scene.player.transform.position);
        Assert.Equal("Skin3(Clone)", scene.player.transform.GetChild(0).name);
        Assert.Equal(new[] { "TapToPlay" }, scene.PanelsShown().ToArray());
        Assert.True(scene.gameManager.music.volume >= 0.7f);
    }
}
