using System;
using System.Collections.Generic;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services.Messaging;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    public class MessengerTests
    {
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
    }
}
