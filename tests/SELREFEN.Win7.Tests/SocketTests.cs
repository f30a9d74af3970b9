using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Sockets;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    public class SocketTests
    {
        [Fact]
        public void ASecondLaunchWakesTheFirstThroughThePipe()
        {
            // The pipe server is left running, as in the program until it closes.
            TestHost.OnUi(AppServices.Sockets.Start);

            // The server starts listening on a pool thread, so the client retries until it is there.
            TestHost.WaitFor<ShowMainWindow>(() => TestHost.Until(SocketService.SendOpenMessage));
        }
    }
}
