// Stand-in for the outside HIPAAUtilities.CreateFiles base of the 834 builder: the delimiters
// and the progress events.
using System;

namespace HIPAAUtilities.CreateFiles
{
    public enum EDIVersion
    {
        Version4010,
        Version5010
    }

    public interface ICreateString
    {
        DateTime DateToUse { get; }
        EDIVersion FileVersion { get; }
        string TradingPartnerID { get; }
        string InterchangeID { get; }
        string ResultString { get; }
    }

    public class CreateEventArgs : EventArgs
    {
        public CreateEventArgs(int done, int total)
        {
            Done = done;
            Total = total;
        }

        public int Done { get; }

        public int Total { get; }
    }

    public class CreateEDI
    {
        public string ES;
        public char ChES;
        public string SS;
        public string RS;
        public string ST;

        public event EventHandler<CreateEventArgs> CreateStart;
        public event EventHandler<CreateEventArgs> CreateProcess;
        public event EventHandler CreateEnd;

        public string MES(int n)
        {
            throw new NotImplementedException("issue: [create834]");
        }

        public void UpdateDelimiters()
        {
            throw new NotImplementedException("issue: [create834]");
        }

        protected void InvokeCreateStart(CreateEventArgs e)
        {
            CreateStart?.Invoke(this, e);
        }

        protected void InvokeCreateProcess(CreateEventArgs e)
        {
            CreateProcess?.Invoke(this, e);
        }

        protected void InvokeCreateEnd(EventArgs e)
        {
            CreateEnd?.Invoke(this, e);
        }
    }
}
