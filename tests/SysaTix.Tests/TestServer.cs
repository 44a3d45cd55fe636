using System;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using SysaTix.Server;
using UnityEngine;
using UnityEngine.Networking;

namespace SysaTix.Tests
{
    /// <summary>
    /// The server stand-in started in-process on a free loopback port, on a fresh engine; Dispose stops both.
    /// Run/Send step the engine's frames until a reply arrives.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        /// <summary>
        /// One simulated frame, 0.02 s, so 50 steps make one engine second.
        /// </summary>
        public const float Frame = 0.02f;

        public readonly AppServer Server;

        public TestServer()
        {
            // Reset comes before the server starts, so nothing left by an earlier test runs in the
            // frames this server sees.
            Engine.Reset();
            Server = AppServer.Start();
        }

        /// <summary>The server's base URL, ending in "/".</summary>
        public string Url
        {
            get { return Server.BaseUrl; }
        }

        /// <summary>
        /// Adds a Lite, ODLite or FGLite Configuration with test mode off and both endpoints at this server, then
        /// steps a frame so its Start copies them into ProxySettings.
        /// </summary>
        public T Configure<T>() where T : MonoBehaviour
        {
            // The three Configuration types share these property names but are reached through no
            // common type, hence dynamic. A type lacking them fails at run time with a binder
            // exception.
            dynamic configuration = new GameObject(typeof(T).Name).AddComponent<T>();
            configuration.IsTestMode = false;
            configuration.APIServiceEndPoint = Url;
            configuration.AuthServiceEndPoint = Url;
            Engine.Step(Frame);
            return (T)configuration;
        }

        /// <summary>Subscribes and steps frames until the first value (returned) or error (thrown) arrives.</summary>
        public static T Run<T>(IObservable<T> source, double timeoutSeconds = 10)
        {
            bool done = false;
            T value = default(T);
            Exception error = null;
            // Disposing after the first value or error means later ones are ignored.
            using (source.Subscribe(v => { value = v; done = true; }, e => { error = e; done = true; }))
                StepUntil(() => done, timeoutSeconds);
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            return value;
        }

        /// <summary>Sends a web request and steps frames until it is done.</summary>
        public static UnityWebRequest Send(UnityWebRequest request, double timeoutSeconds = 10)
        {
            UnityWebRequestAsyncOperation operation = request.SendWebRequest();
            StepUntil(() => operation.isDone, timeoutSeconds);
            return request;
        }

        private static void StepUntil(Func<bool> done, double timeoutSeconds)
        {
            // The timeout is wall-clock time, not simulated time. The Sleep keeps the loop from
            // spinning flat out.
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                // done is checked before the clock, so an already finished wait steps no frame.
                if (clock.Elapsed.TotalSeconds > timeoutSeconds)
                    throw new TimeoutException($"no reply within {timeoutSeconds} s");
                Engine.Step(Frame);
                Thread.Sleep(1);
            }
        }

        public void Dispose()
        {
            Engine.Reset();
            Server.Dispose();
        }
    }
}
