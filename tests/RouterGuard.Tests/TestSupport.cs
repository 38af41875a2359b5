using AbCommons.Models;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Services;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;

namespace RouterGuard.Tests
{
    /// <summary>
    /// What the application's start-up gives every service: a log, the hub and the program's
    /// information, the latter set on the (headless) AbstractApplication as the start-up does.
    /// </summary>
    internal static class TestSupport
    {
        public static readonly AppInformation AppInformation = new() { AppName = "RouterGuard.Tests" };

        static TestSupport()
        {
            var application = Type.GetType("AbDefault.AbstractApplication, AbDefault");
            application.GetProperty("AppInformation").SetValue(null, AppInformation);
            application.GetProperty("Log").SetValue(null, Log);
        }

        public static IAbLog Log { get; } = new AbLog.Log(AppInformation, "test", AbLog.Commons.Enumerations.AbLogLevel.All,
            Path.Combine(Path.GetTempPath(), "RouterGuard.Tests.log"), 50, 1, 1, "Tests", false, false);

        public static StorageService CreateStorageService(IMessageHub hub = null) =>
            new(Log, hub ?? new MessageHub(), AppInformation);

        /// <summary>
        /// Records every message of type T published on the hub, in a queue that can be read
        /// while the hub still publishes on other threads.
        /// </summary>
        public static ConcurrentQueue<T> Record<T>(this IMessageHub hub)
        {
            var messages = new ConcurrentQueue<T>();
            hub.Subscribe<T>(messages.Enqueue);
            return messages;
        }
    }
}
