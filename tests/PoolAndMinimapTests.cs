/*
 * Tests the pooled meteor demo and the course minimap. The pool test builds its own scene with a
 * meteor prefab. It then spawns meteors, lets them expire back into the cache and spawns again to
 * show reuse. It also turns pooling off and checks that meteors are then destroyed instead of
 * cached. The minimap test loads a course and checks the wall, planet and photon markers laid out
 * from its file. It then moves the player and hides a photon to check that the map follows play.
 */
using System.Linq;
using CreativeSpore;
using CreativeSpore.PoolExtension;
using CreativeSpore.PoolManagerDemo;
using UnityEngine;
using Xunit;

public class PoolAndMinimapTests : GameTest
{
    [Fact]
    public void PoolDemoSpawnsMeteorsThatReturnToThePoolAndAreReused()
    {
        // Assigned inside the scene builder so the test can reach the manager after Load runs it.
        SpaceShooterManager manager = null;
        Host.RegisterScene("Pool Demo", () =>
        {
            Scenes.Common();
            var meteor = Scenes.Prefab("Meteor", typeof(Meteor)).GetComponent<Meteor>();
            // A one-second life means Run(1.1f) outlasts every meteor.
            meteor.TimeToLive = 1;
            manager = Scenes.Make("Space Shooter", null, typeof(SpaceShooterManager)).GetComponent<SpaceShooterManager>();
            manager.MeteorPrefab = meteor;
            manager.MeteorsToSpawn = 5;
            // With a cache of 10 and 5 spawned, the cached count reads 5 while they fly and 10
            // once they have returned.
            manager.PoolCache = 10;
            manager.MeteorCountText = Scenes.Label("Count", null);
            manager.MeteorCachedText = Scenes.Label("Cached", null);
            manager.FPSText = Scenes.Label("FPS", null);
            manager.PoolEnabledText = Scenes.Label("Pool", null);
            manager.SpawnTimeText = Scenes.Label("Spawn Time", null);
        });
        // PoolEnabled is static and shared by every test, so it is set here and restored at the
        // end.
        PoolExtensionMethods.PoolEnabled = true;
        Load("Pool Demo");

        manager.SpawnMeteors();
        Host.RunFrame();
        var meteors = Object.FindObjectsOfType<Meteor>();
        // World x of the screen's left edge; meteors must start between 1 and 0.5 units left of it
        // and move right at 5 to 10 units a second.
        var leftEdge = Camera.main.ScreenToWorldPoint(Vector3.zero).x;
        Assert.Equal(5, meteors.Length);
        Assert.All(meteors, m => Assert.InRange(m.transform.position.x, leftEdge - 1, leftEdge - 0.5f));
        Assert.All(meteors, m => Assert.InRange(m.Velocity.x, 5, 10));
        Assert.Equal("5", manager.MeteorCountText.text);
        Assert.Equal("5", manager.MeteorCachedText.text);

        Run(1.1f);
        Assert.Empty(Object.FindObjectsOfType<Meteor>());
        Assert.Equal("0", manager.MeteorCountText.text);
        Assert.Equal("10", manager.MeteorCachedText.text);

        manager.SpawnMeteors();
        Host.RunFrame();
        Assert.Equal("5", manager.MeteorCachedText.text);
        // Reused meteors get a fresh life near 1 instead of keeping the expired value; the 0.9
        // floor allows for one frame.
        Assert.All(Object.FindObjectsOfType<Meteor>(), m => Assert.InRange(m.TimeToLive, 0.9f, 1f));

        // Turning pooling off removes the live meteors. Meteors spawned afterwards leave nothing
        // cached, and after expiry the instance count and cache size are both 0.
        manager.InvertPoolEnabled();
        Host.RunFrame();
        Assert.Equal("Pool Disabled", manager.PoolEnabledText.text);
        Assert.Empty(Object.FindObjectsOfType<Meteor>());
        manager.SpawnMeteors();
        Host.RunFrame();
        Assert.Equal("5", manager.MeteorCountText.text);
        Assert.Equal("0", manager.MeteorCachedText.text);
        Run(1.1f);
        Assert.Equal(0, Meteor.InstanceCount);
        Assert.Equal(0, PoolManager.GetCacheSize(manager.MeteorPrefab));
        PoolExtensionMethods.PoolEnabled = true;
    }

    [Fact]
    public void MinimapLaysOutTheCourseFileAndFollowsPlay()
    {
        Load("Scene-Course-1-2");
        var minimap = Find<CourseMinimap>();
        var walls = minimap.transform.Find("Walls");
        var wall = walls.GetChild(0).GetComponent<LineRenderer>();
        Assert.Equal(1, walls.childCount);
        Assert.Equal(5, wall.positionCount);
        Assert.True(wall.loop);
        // The 40 x 40 walls fit the 100 x 100 map at 2.5 map units per course unit, centred.
        Assert.Equal(new Vector3(-50, -50), wall.GetPosition(0));
        // At 2.5 map units per course unit, -25 is a course y of -10; the width checks 11.25 to
        // three decimals.
        var planet = (RectTransform)minimap.transform.Find("Planets").GetChild(0);
        Assert.Equal(new Vector3(0, -25), planet.localPosition);
        Assert.Equal(3 * 2.5f * 1.5f, planet.rect.width, 3);
        var photon = minimap.transform.Find("Photons").GetChild(0).gameObject;
        Assert.Equal(new Vector3(0, 0), photon.transform.localPosition);

        // With physics off the player stays where it is put. Course x 4 maps to map x 10, and y 10
        // lands on the map's centre line.
        Player.GetComponent<Rigidbody2D>().simulated = false;
        Player.transform.position = new Vector3(4, 10);
        Host.RunFrame();
        Assert.Equal(new Vector3(10, 0), minimap.transform.Find("Player").localPosition);

        // Deactivating a tagged photon in the course hides its marker on the next frame.
        GameObject.FindGameObjectWithTag("Photon").SetActive(false);
        Host.RunFrame();
        Assert.False(photon.activeSelf);

        // A null file hides the whole minimap.
        minimap.LoadMinimapFile(null);
        Assert.False(minimap.gameObject.activeSelf);
    }
}
