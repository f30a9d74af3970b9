using System;
using System.Collections.Generic;
using System.Linq;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services.Messaging;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    public class MessengerTests
    {
        private class Shown : MessageBase
        {
        }

        private class ShownAgain : Shown
        {
        }

        [Fact]
        public void AMessageSentAsItsBaseTypeReachesTheBaseTypesHandlers()
        {
            // Sent from the UI thread, as the program does, so a failure there fails the test.
            var received = TestHost.WaitFor<Shown>(() => TestHost.OnUi(() => Messenger.Send<Shown>(new ShownAgain())));

            Assert.IsType<ShownAgain>(received);
        }

        [Fact]
        public void ARegisterRightAfterAnUnRegisterOfTheSameHandlerIsKept()
        {
            var count = 0;
            var handlers = new List<Action<ShowSettings>>();
            for (var i = 0; i < 200; i++)
            {
                // Each handler closes over its own n, so the 200 are distinct.
                var n = i;
                handlers.Add(m => count += n >= 0 ? 1 : 0);
            }
            // As ThemeService clears its triggers before setting them.
            TestHost.OnUi(() => handlers.ForEach(h => { Messenger.UnRegister(h); Messenger.Register(h); }));

            TestHost.WaitFor<ShowSettings>(() => Messenger.Send(new ShowSettings()));
            TestHost.OnUi(() => handlers.ForEach(h => Messenger.UnRegister(h)));

            Assert.Equal(200, count);
        }

        [Fact]
        public void HandlersRegisteredWhileAMessageIsSentDoNotStopItsDelivery()
        {
            var added = 0;
            Action<ShowSettings> late = m => { };
            // Every 1000th handler registers another, as ThemeService sets its triggers while
            // messages go out.
            var handlers = Enumerable.Range(0, 20000).Select(i => new Action<ShowSettings>(m =>
            {
                if (i % 1000 == 0)
                {
                    Messenger.Register(late);
                    added++;
                }
            })).ToList();
            TestHost.OnUi(() => handlers.ForEach(Messenger.Register));
            try
            {
                // The handler WaitFor adds comes last, so it is reached only if the send goes on.
                TestHost.WaitFor<ShowSettings>(() => Messenger.Send(new ShowSettings()), null, 5);
            }
            finally
            {
                TestHost.OnUi(() =>
                {
                    handlers.ForEach(Messenger.UnRegister);
                    for (; added > 0; added--)
                        Messenger.UnRegister(late);
                });
            }
        }
    }
}
