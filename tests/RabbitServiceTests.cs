/*
 * Tests RabbitService against a RabbitMQ broker on localhost. One test connects, declares a new
 * queue, subscribes and publishes a UTF-8 body through the static bus, then waits for the static
 * actionToRun callback to receive it. The other checks that Initialize returns false when nothing
 * listens.
 */
namespace ValnoLia.Shell.Tests
{
    using System;
    using System.Text;
    using System.Threading.Tasks;
    using EasyNetQ;
    using EasyNetQ.Topology;
    using ValnoLia.Shell.Models;
    using ValnoLia.Shell.Services;
    using Xunit;

    /// <summary>The Comunda queue on the local RabbitMQ broker (guest user), as ChromeInteraction subscribes to it.</summary>
    public class RabbitServiceTests
    {
        [Fact]
        public async Task MessageOnTheSubscribedQueueReachesActionToRun()
        {
            // A new name on each run keeps messages left in an earlier queue away from this
            // subscription.
            var queueName = "comunda-" + Guid.NewGuid().ToString("N");
            var received = new TaskCompletionSource<ComundaMessage>();
            // TrySetResult lets a second delivery pass without throwing once the task is complete.
            RabbitService.actionToRun = message => received.TrySetResult(message);
            IRabbitService service = new RabbitService();

            Assert.True(service.Initialize("localhost", "5672", "/", "guest", "guest"));
            await RabbitService.bus.Advanced.QueueDeclareAsync(queueName, false, false, true);
            service.SubscribeToComunda(queueName);
            // The default exchange routes by a routing key equal to the queue name, so the body
            // goes straight into the queue just declared.
            await RabbitService.bus.Advanced.PublishAsync(
                Exchange.Default, queueName, false, new MessageProperties(), Encoding.UTF8.GetBytes("payment 12.50 accepted"));

            // WhenAny returns whichever task finishes first, so a missing callback fails the test
            // after 30 seconds instead of hanging it.
            Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(TimeSpan.FromSeconds(30))));
            Assert.Equal("payment 12.50 accepted", (await received.Task).Message);
        }

        [Fact]
        public void InitializeReturnsFalseWhereNoBrokerListens()
        {
            Assert.False(new RabbitService().Initialize("localhost", "1", "/", "guest", "guest"));
        }
    }
}
