using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on, related cases grouped.
/// </summary>
public class RuleTests
{
    [Fact]
    public void Pool_PastMaxPrefabsMovesItsOwnGroupsAndDropsTheOneItMoves()
    {
        Scene scene = Play.Returning();
        scene.terrain.maxPrefabs = 9;
        Play.Begin(scene);
        scene.ui.distance = 400;

        for (int row = 0; row < 6; row++)
        {
            scene.terrain.CreateObstacle();
        }

        List<GameObject> pool = Play.Pool(scene);
        Assert.Equal(10, pool.Count);
        Assert.Equal(10, pool.Distinct().Count());
        Assert.Equal(10, scene.terrain.obstacleParent.transform.childCount);
    }
}
