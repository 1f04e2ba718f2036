/*
 * Checks SendRepeatCommand on one thread by pumping messages between assertions: first send and
 * resends up to the retry count, a single time-out, reply cancelling, throwing handlers and no
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class SendRepeatCommandTests
{
    // The Windows Forms timer ticks only while this thread pumps messages.
    static void Pump(Func<bool> done, int milliseconds = 3000)
    {
        // Pump returns at the deadline without failing, so the assertions after it decide the
        // outcome.
        var end = DateTime.Now.AddMilliseconds(milliseconds);
        while (!done() && DateTime.Now < end)
        {
            Application.DoEvents();
            Thread.Sleep(5);
        }
    }

    [Fact]
    public void SendsThenResendsUpToRetryCountThenTimesOutOnce()
    {
        var command = new SendRepeatCommand(20, 2);
        var sent = new List<string>();
        var timedOut = new List<string>();
        command.RetryCommandEvent += sent.Add;
        command.TimeOutCommandEvent += timedOut.Add;

        command.SendCommand("A");
        Assert.Equal(new[] { "A" }, sent);
        // Retry count 2 gives the immediate send plus two resends, followed by exactly one
        // time-out event.
        Pump(() => false, 300);
        Assert.Equal(new[] { "A", "A", "A" }, sent);
        Assert.Equal(new[] { "A" }, timedOut);

        sent.Clear();
        // The same instance is reused after a time-out, and B goes through the same sequence.
        command.SendCommand("B");
        Pump(() => timedOut.Count == 2);
        Assert.Equal(new[] { "B", "B", "B" }, sent);
        Assert.Equal(new[] { "A", "B" }, timedOut);
    }

    [Fact]
    public void ReplyStopsResendsAndTimeOut()
    {
        var command = new SendRepeatCommand(20, 5);
        int sends = 0, timeOuts = 0;
        command.RetryCommandEvent += c => sends++;
        command.TimeOutCommandEvent += c => timeOuts++;

        command.SendCommand("A");
        Pump(() => sends == 2);
        Assert.Equal("A", command.GetLastCommand());
        // The reply after the second send clears the last command to an empty string and, as the
        // later assertions show, stops further resends and the time-out.
        command.ReceivedResponce();
        Assert.Equal("", command.GetLastCommand());
        Pump(() => false, 300);
        Assert.Equal(2, sends);
        Assert.Equal(0, timeOuts);
    }

    [Fact]
    public void HandlerErrorDoesNotStopResendsOrTimeOut()
    {
        var command = new SendRepeatCommand(20, 2);
        int sends = 0, timeOuts = 0;
        // The second send's handler throws, yet the third send and the time-out still happen.
        command.RetryCommandEvent += c => { if (++sends == 2) throw new NullReferenceException(); };
        command.TimeOutCommandEvent += c => timeOuts++;

        command.SendCommand("A");
        Pump(() => timeOuts == 1);
        Assert.Equal(3, sends);
        Assert.Equal(1, timeOuts);
    }

    [Fact]
    public void NoHandlerThrowsNothing()
    {
        var command = new SendRepeatCommand(20, 1);
        command.SendCommand("A");
        Pump(() => false, 200);
        // Timing out with no subscribers leaves the last command set.
        Assert.Equal("A", command.GetLastCommand());
    }
}
