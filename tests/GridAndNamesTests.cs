using Cube;
using GarviZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules the other tests rest on: grid cells from positions, directions as steps, and level ids "Hub H - L".</summary>
public class GridAndNamesTests
{
    [Theory]
    [InlineData(2.9999998f, -0.4f, -3.6f, 3, 0, -4)]
    [InlineData(2.5f, -1.5f, 0.5f, 2, -2, 0)] // halves go to the even number, as in Unity
    public void AGridCellRoundsEachComponent(float x, float y, float z, int gx, int gy, int gz)
    {
        Assert.Equal(new Grid3(gx, gy, gz), new Grid3(new Vector3(x, y, z)));
    }

    [Theory]
    [InlineData(Direction.Up)]
    [InlineData(Direction.Down)]
    [InlineData(Direction.Left)]
    [InlineData(Direction.Right)]
    [InlineData(Direction.Forward)]
    [InlineData(Direction.Back)]
    public void EachDirectionIsTheUnitStepBlocksFaceAndBack(Direction direction)
    {
        Grid3 step = Grid3.DirectionToGrid3(direction);
        Assert.Equal(Block.GetDirectionVector(direction), step.ToVector3());
        Assert.Equal(direction, step.ToDirection());
        Assert.Equal(direction, new Grid3(Block.GetDirectionVector(direction) * 0.9f).ToDirection());
    }

    [Theory]
    [InlineData("Hub 1 - 1", 1, 1)]
    [InlineData("Hub 2 - 3", 2, 3)]
    [InlineData("Hub3-9", 3, 9)]
    [InlineData("Tutorial", 0, 0)]
    [InlineData("Hubble", 0, 0)]
    public void LevelIdsGiveTheSameHubAndLevelToTheHelperAndTheLevelButtons(string id, int hub, int level)
    {
        Assert.Equal(hub > 0, LevelNameHelper.IsValidName(id));
        Assert.Equal((hub, level), (LevelNameHelper.GetHubNumber(id), LevelNameHelper.GetLevelNumberInHub(id)));
        // Level's own parsing is internal: a level button labels itself with it.
        EngineHost.Reset();
        GameObject button = new GameObject("Level button", typeof(Button));
        new GameObject("Label", typeof(TextMeshProUGUI)).transform.SetParent(button.transform, false);
        button.AddComponent<UI_LevelSelectMenuButton>().SetLevel(new Level(new LevelModel { LevelName = id }));
        Assert.EndsWith($">{hub} - {level}", button.GetComponentInChildren<TextMeshProUGUI>().text);
    }
}
