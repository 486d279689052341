using System;
using System.Threading.Tasks;
using Torlavex.App;
using Xunit;

namespace PDFConverter.Tests
{
    // The program's start keeps one instance: a later start hands its arguments to the running one
    // (TorlavexAppCore.Run passes them on to OnStartupNextApp) and ends. WPF can't run here, so this
    // drives the host's single-instance part directly.
    public class SingleInstanceTests
    {
        [Fact]
        public async Task ASecondStartHandsItsArgumentsToTheFirst()
        {
            var appId = "PDFConverter.Tests." + Guid.NewGuid().ToString("N");
            var received = new TaskCompletionSource<string[]>();
            using (var first = SingleInstance.TryAcquire(appId))
            {
                Assert.NotNull(first);
                first.Listen(args => received.TrySetResult(args));

                Assert.Null(SingleInstance.TryAcquire(appId));
                Assert.True(SingleInstance.SendArgs(appId, new[] { "PDFEdit", "a b.pdf|c.pdf" }));
                Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(5000)));
                Assert.Equal(new[] { "PDFEdit", "a b.pdf|c.pdf" }, await received.Task);
            }

            // Once the first has ended, the next start runs as the first again.
            using (var next = SingleInstance.TryAcquire(appId))
            {
                Assert.NotNull(next);
            }
        }
    }
}
