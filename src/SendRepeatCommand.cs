using System;
using System.Windows.Forms;


internal class SendRepeatCommand
{
    public delegate void RetryCommand(string command);
    public event RetryCommand RetryCommandEvent;
    public delegate void TimeOutCommand(string command);
    public event RetryCommand TimeOutCommandEvent;

    private Timer m_timeOut;
    private int m_maxNumberOfRetries = 10;
    private int m_numberOfRetries;

    private string m_command;

    private void InitClass(int timeOutTime, int numberOfRetries)
    {
        m_maxNumberOfRetries = numberOfRetries;
        m_timeOut = new Timer();
        m_timeOut.Interval = timeOutTime;
        m_timeOut.Enabled = false;
        m_timeOut.Tick += new EventHandler(m_timeOut_Tick);
    }

    public SendRepeatCommand(int timeOutTime, int numberOfRetries)
    {
        InitClass(timeOutTime, numberOfRetries);
    }

    public SendRepeatCommand(int timeOutTime)
    {
        InitClass(timeOutTime, 10); // Set number of retries to 10
    }

    public SendRepeatCommand()
    {
        InitClass(500, 10); // Set time out to 500ms
    }

    private void m_timeOut_Tick(object sender, EventArgs e)
    {
        // The timer is stopped on each tick; it restarts before a resend, so an error in a handler
        // cannot stop the resends or the timeout.
        m_timeOut.Enabled = false;

        // Post-increment compares the old count, so the initial send plus up to
        // m_maxNumberOfRetries resends go out, then the next tick raises the timeout. With
        // defaults that is 10 resends, timeout at about 5.5 s.
        if (m_numberOfRetries++ < m_maxNumberOfRetries)
        {
            try
            {
                // With no subscriber the event is null and the call throws; the catch swallows it,
                // and the timer, already restarted, goes on to the timeout.
                m_timeOut.Enabled = true;
                RetryCommandEvent(m_command);
            }

            catch (NullReferenceException)
            {
                // Do Nothing
            }
        }
        else
        {
            try
            {
                TimeOutCommandEvent(m_command);
            }

            catch (NullReferenceException)
            {
                // Do Nothing
            }
        }
    }

    public void SendCommand(string command)
    {
        m_command = command;
        m_numberOfRetries = 0; // Reset number of retries back to zero
        // The timer is started before the first send, so a send with no subscriber still times out
        // later.
        m_timeOut.Enabled = true; // Start time out
        try
        {
            RetryCommandEvent(m_command);
            m_timeOut.Enabled = true;
        }

        catch (NullReferenceException)
        {
            // Do Nothing
        }
    }

    public void ReceivedResponce()
    {
        m_timeOut.Enabled = false; // Stop time out
        // Cleared so GetLastCommand returns an empty string after a reply.
        m_command = "";
    }

    public string GetLastCommand()
    {
        return m_command;
    }
}
