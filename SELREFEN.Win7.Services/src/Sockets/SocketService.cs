/*
 * Lets a later launch of the app ask the running instance to show its main window through a named
 * pipe, and checks network reachability with ICMP pings. Start runs a background loop that accepts
 * one client at a time, sends ShowMainWindow through Messenger for each connection, then
 * disconnects so it can accept the next. Stop disposes the shared pipe field and clears it, so
 * Start can open a new pipe. SendOpenMessage is the client side: connecting is the whole signal,
 * and no data is written.
 */
using System;
using System.IO.Pipes;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services.Messaging;

namespace SELREFEN.Win7.Services.Sockets
{
    public class SocketService : IAppService
    {
        /// <summary>
        /// The server in Start and the client in SendOpenMessage must use this same name to find
        /// each other.
        /// </summary>
        private const string PipeName = "SELREFENSocketService";

        private NamedPipeServerStream pipeStream;

        /// <summary>
        /// Called when the application starts.
        /// </summary>
        public void Start()
        {
            if (this.pipeStream != null)
                return;

            Task.Run(() =>
            {
                try
                {
                    this.pipeStream = new NamedPipeServerStream(PipeName);

                    using (this.pipeStream)
                    {
                        while (true)
                        {
                            // Blocks the background thread until a client connects; the Disconnect
                            // after it lets the same server instance accept another client.
                            this.pipeStream.WaitForConnection();
                            Messenger.Send(new ShowMainWindow());
                            this.pipeStream.Disconnect();
                        }
                    }
                }
                catch
                { }
            });
        }

        /// <summary>
        /// Called when the application closes.
        /// </summary>
        public void Stop()
        {
            if (this.pipeStream != null)
            {
                if (this.pipeStream.IsConnected)
                {
                    this.pipeStream.Disconnect();
                }
            }

            if (this.pipeStream != null)
            {
                this.pipeStream.Dispose();
                // A later Start (after a network loss and regain) opens a new pipe.
                this.pipeStream = null;
            }
        }

        /// <summary>
        /// Sends a message to the running instance to activate the
        /// main UI.
        /// </summary>
        /// <returns>true if the server received the message.</returns>
        public static bool SendOpenMessage()
        {
            try
            {
                using (var pipeStream = new NamedPipeClientStream(PipeName))
                {
                    // The argument is a timeout in milliseconds; if no server answers, the
                    // resulting exception is caught and false is returned.
                    pipeStream.Connect(2);
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        public static bool Ping()
        {
            try
            {
                var ping = new Ping();
                var reply = ping.Send("www.status-check.example");
                if (reply == null)
                    return false;
                // Any other status, such as TimedOut, gives false.
                return reply.Status == IPStatus.Success;
            }
            catch
            {
                return false;
            }
        }

        public static bool Ping(int retrySeconds)
        {
            var success = Ping();
            if (success)
                return true;
            // Blocks the calling thread; with retrySeconds 5, two failures take at least five
            // seconds plus both ping waits.
            Thread.Sleep(TimeSpan.FromSeconds(retrySeconds));
            return Ping();
        }
    }
}
