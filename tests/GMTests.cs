/*
 * Checks that managers added as components register with GM, which hands each back by type. Each
 * manager prepares once over several frames and gets only the messages it has handlers for. A
 * destroyed manager stays registered until the next frame has run.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GMTests
{
    class Ping : IMessage { }
    class Pong : IMessage { }

    class PingManager : BaseManager
    {
        public int Prepared, Pings;
        /// <summary>
        /// Counts each Prepare call and adds a handler that counts each Ping delivered.
        /// </summary>
        public override void Prepare() { ++Prepared; m_messageHandler.AddHandler<Ping>(_ => ++Pings); }
    }

    class PongManager : BaseManager
    {
        public int Prepared, Pongs;
        public override void Prepare() { ++Prepared; m_messageHandler.AddHandler<Pong>(_ => ++Pongs); }
    }

    [Fact]
    public void ManagersRegisterPrepareOnceAndGetOnlyTheirMessages()
    {
        Game.Clear();
        var ping = new GameObject("Ping").AddComponent<PingManager>();
        var pong = new GameObject("Pong").AddComponent<PongManager>();
        Assert.Same(ping, GM.Get<PingManager>());

        Game.Frames(3);
        Assert.Equal(1, ping.Prepared);
        Assert.Equal(1, pong.Prepared);

        GM.Post(new Ping());
        // Post delivers right away, with no frame run, and the Pong handler is not called.
        Assert.Equal((1, 0), (ping.Pings, pong.Pongs));

        Object.Destroy(pong.gameObject);
        // Destroy has not taken effect yet, so GM still returns the manager.
        Assert.Same(pong, GM.Get<PongManager>());
        Game.Frames(1);
        Assert.Throws<KeyNotFoundException>(() => GM.Get<PongManager>());
    }
}
