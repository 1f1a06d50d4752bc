/*
 * Starts the game in a new save folder and checks the first screen. It then drives ScreenFade
 * frame by frame to check that its canvas alpha climbs to full without dipping.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheStartReachesTheStartMenu()
    {
        Session game = Play.Start();
        Assert.Contains("StartMenu: Play | Options | Credits", game.Screen());
    }

    [Fact]
    public void TheScreenFadeRisesFromTheAlphaItStandsAtToFull()
    {
        Session game = Play.Start();
        var fade = Object.FindObjectOfType<Cube.ScreenFade>();
        fade._fadeInSeconds = 0.5f;
        var group = fade.GetComponent<CanvasGroup>();
        group.alpha = 0.5f;
        fade.FadeIn();
        var alphas = new List<float>();
        // Alpha is sampled before each wait, so the first sample is the 0.5 set by hand, and the
        // twentieth must already be 1.
        for (int frame = 0; frame < 20; frame++, game.Wait(Session.FrameTime)) alphas.Add(group.alpha);
        for (int frame = 1; frame < alphas.Count; frame++) Assert.True(alphas[frame] >= alphas[frame - 1], string.Join(" ", alphas));
        Assert.Equal(1f, alphas[^1]);
    }
}
