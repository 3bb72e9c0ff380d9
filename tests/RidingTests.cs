/*
 * Plays whole rounds through key presses and checks the rider's position, score and crash. It also
 * checks that pause freezes the track and that, after resuming, the track moves at the expected
 * speed. The last class tests TrackLaneInfo directly, with no scene. Rider finds a controller by
 * its player's index and needs exactly one match.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RidingTests
{
    static SteakCharacterControllerComponent Rider(int index) =>
        Object.FindObjectsOfType<SteakCharacterControllerComponent>().Single(r => r.Player.Index == index);

    [Fact]
    public void RiderChangesLaneJumpsAndScoresPickupsAndTricks()
    {
        Game.ToRound(bots: false);
        SteakCharacterControllerComponent rider = Rider(0);
        Game.Frames(30);
        // Thirty frames in, the rider sits at height -0.1, the same height the test later waits
        // for as landed, in the lane at z 3.
        Assert.Equal(-0.1f, rider.transform.localPosition.y, 3);
        Assert.Equal(3f, rider.transform.localPosition.z, 3);

        Game.Press(Game.Keyboard.upArrowKey);
        Game.Frames(10);
        // Up moves the rider 2.5 in z, from 3 to 0.5.
        Assert.Equal(0.5f, rider.transform.localPosition.z, 3);

        // A jump through a pickup pays its bonus once.
        Transform pickup = Object.FindObjectsOfType<ColliderOptionsComponent>().Where(o => o.AwardScore)
            .Select(o => o.transform).Where(t => t.position.x < -2).OrderBy(t => -t.position.x).First();
        // The pickup is the scoring collider nearest to x -2 from below. The track carries objects
        // towards larger x, so waiting until it passes -4 times the jump to meet it.
        Game.Until(() => pickup.position.x > -4);
        Game.Press(Game.Keyboard.spaceKey);
        Game.Frames(10);
        Assert.True(rider.transform.localPosition.y > 0.5f);
        Game.Press(Game.Keyboard.leftCtrlKey);
        Game.Frames(2);
        // Two frames after Ctrl, the trick has paid 10 points, and the pickup has not paid yet.
        Assert.Equal(10, rider.Player.Score);
        Game.Frames(20);
        // The pickup's 50 arrives later in the jump, taking the score to 60.
        Assert.Equal(60, rider.Player.Score);

        // Landed, the same trick again pays the repeat points.
        Game.Until(() => rider.transform.localPosition.y < -0.09f);
        Game.Press(Game.Keyboard.spaceKey);
        Game.Frames(10);
        Game.Press(Game.Keyboard.leftCtrlKey);
        Game.Frames(2);
        // The same trick on a new jump adds only 5.
        Assert.Equal(65, rider.Player.Score);
    }

    [Fact]
    public void RiderRidingOntoARailCrashesWhileBotsJumpOntoItAndScore()
    {
        Game.ToRound();
        // With bots on, player 0 stays human and indexes 1 to 3 are AI players.
        Assert.Equal(new[] { false, true, true, true }, GM.Get<PlayerManager>().ActivePlayers.Select(p => p is AIPlayer));
        SteakCharacterControllerComponent rider = Rider(0);
        // The human rider gets no input, so it rides into the rail and crashes.
        Game.Until(() => rider.HasCrashed());
        Game.Frames(30);
        // Thirty frames after the crash, the human rider still has no points.
        Assert.Equal(0, rider.Player.Score);
        // A bot in the middle of a random lane move cannot jump, so not every bot need score.
        Assert.Contains(Enumerable.Range(1, 3), i => Rider(i).Player.Score > 0);
    }

    [Fact]
    public void PauseStopsTheTrackUntilPressedAgain()
    {
        Game.ToRound(bots: false);
        // A run whose first stage outlasts the first fill eases from 8 to that stage's speed of 6.
        SteakTrackManager track = GM.Get<SteakTrackManager>();
        // A longer first stage, applied by the restart, makes the speed settle at 6, which the
        // distance check at the end relies on.
        track.TrackProgression[0].Count = 20;
        track.Restart();
        // Picks the section furthest back in x, as the parent of a collider-options object.
        Transform section = GameObject.FindObjectsOfType<ColliderOptionsComponent>().Select(o => o.transform.parent).OrderBy(t => t.localPosition.x).First();
        Game.Press(Game.Keyboard.pKey);
        // Press has already run the one frame in which the pause takes effect.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(new[] { "Paused" }, Game.Texts("Paused"));
        float x = section.localPosition.x;
        Game.Frames(30);
        // Exact equality holds because with timeScale 0 the section does not move at all.
        Assert.Equal(x, section.localPosition.x);

        Game.Press(Game.Keyboard.pKey);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Game.Texts("Paused"));
        // These 60 frames give the speed time to ease from 8 down to 6.
        Game.Frames(60);
        x = section.localPosition.x;
        Game.Frames(30);
        // Thirty frames of 1/60 s at speed 6 move the section 3 units in +x.
        Assert.Equal(3f, section.localPosition.x - x, 3);
    }
}

public class TrackLaneInfoTests
{
    [Fact]
    public void MovesStayInsideTheLanesAndOutOfTakenSlots()
    {
        var lanes = new TrackLaneInfo();
        lanes.Clear();
        TrackPosition first = lanes.SpawnPlayer(0), second = lanes.SpawnPlayer(1);
        Assert.False(lanes.CanMoveLane(0, first, -1));
        Assert.False(lanes.CanMoveLane(0, first, 1));
        // Neither spawned player may change lane, but a move of lane position -1 is allowed.
        Assert.True(lanes.CanMoveLanePosition(0, first, -1));

        TrackPosition target = lanes.StartMoving(1, second, 1, 0);
        // While player 1's move is under way, a newly spawned player 3 cannot move lane -1.
        Assert.False(lanes.CanMoveLane(2, lanes.SpawnPlayer(3), -1));
        lanes.FinishMoving(1, second);
        // Once the move finishes, player 0 may move lane +1, which was refused right after
        // spawning.
        Assert.True(lanes.CanMoveLane(0, first, 1));
        Assert.Equal(new UnityEngine.Vector3(-0.5f, 0, -2f), lanes.GetPosition(1, target));
    }
}
