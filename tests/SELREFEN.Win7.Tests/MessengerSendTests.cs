using System;
using System.Linq;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services.Messaging;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    public class MessengerSendTests
    {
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
