/*
 * Drives a SendRepeatCommand from the command line, counting and printing each send of a command,
 * and pumps messages until the send times out or, given N, answers once the count reaches N.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

// Usage: Example COMMAND [N]; with N, the command is answered once its N-th send has gone out.
static class Program
{
    static void Main(string[] args)
    {
        string command = args[0];
        // With no N, or N of 0, the loop never answers and runs until the time-out.
        int answerAt = args.Length > 1 ? int.Parse(args[1]) : 0;
        bool timedOut = false;
        // This is assigned before SendCommand, because the first send raises RetryCommandEvent at
        // once and the handler writes here.
        NameCountRegistry.NameCounts = new Dictionary<string, int>();

        var sendRepeat = new SendRepeatCommand(100, 3);
        sendRepeat.RetryCommandEvent += c =>
        {
            NameCountRegistry.NameCounts.TryGetValue(c, out int k);
            NameCountRegistry.NameCounts[c] = ++k;
            Console.WriteLine($"send {c} ({k})");
        };
        sendRepeat.TimeOutCommandEvent += c =>
        {
            Console.WriteLine($"timed out: {c}");
            timedOut = true;
        };

        sendRepeat.SendCommand(command);
        while (!timedOut)
        {
            // With N = 2, the first send sets the count to 1 synchronously, the next resend raises
            // it to 2, and this branch answers.
            if (answerAt > 0 && NameCountRegistry.NameCounts[command] >= answerAt)
            {
                string pending = sendRepeat.GetLastCommand();
                sendRepeat.ReceivedResponce();
                Console.WriteLine($"answered {pending}; last command now '{sendRepeat.GetLastCommand()}'");
                return;
            }
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }
}
