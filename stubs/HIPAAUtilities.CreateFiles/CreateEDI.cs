// Stand-in for the outside HIPAAUtilities.CreateFiles base of the 834 builder: the delimiters
// and the progress events.
using System;
using DynamicArrayNamespace;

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
        /// <summary>
        /// The element separator.
        /// </summary>
        public string ES;

        /// <summary>
        /// The element separator as a character.
        /// </summary>
        public char ChES;

        /// <summary>
        /// The component (sub-element) separator, ISA16.
        /// </summary>
        public string SS;

        /// <summary>
        /// The repetition separator, ISA11 from version 00402 on.
        /// </summary>
        public string RS;

        /// <summary>
        /// The segment terminator followed by a line break, so that each segment is one line.
        /// </summary>
        public string ST;

        public event EventHandler<CreateEventArgs> CreateStart;
        public event EventHandler<CreateEventArgs> CreateProcess;
        public event EventHandler CreateEnd;

        public CreateEDI()
        {
            SetDelimiters(null);
        }

        /// <summary>
        /// The element separator repeated n times (empty elements).
        /// </summary>
        public string MES(int n)
        {
            return n > 0 ? new string(ChES, n) : "";
        }

        /// <summary>
        /// Reloads the separators: the component and repetition separators come from the saved
        /// ISA (setting ISA), the element separator and segment terminator are fixed.
        /// </summary>
        public void UpdateDelimiters()
        {
            SetDelimiters(RegistryUtil.GetRegistryWrapper()?.GetFieldInArray("ISA"));
        }

        private void SetDelimiters(DynamicArray savedIsa)
        {
            Delimiters(savedIsa, out ES, out SS, out RS, out ST);
            ChES = ES[0];
        }

        /// <summary>
        /// The separators of an outgoing file from a saved ISA (Field(n) = ISA element n-1): "*"
        /// between elements, ISA16 (else ":") between components, ISA11 when it is not a letter
        /// or digit (else "^") between repetitions, "~" and a line break after each segment.
        /// </summary>
        internal static void Delimiters(DynamicArray savedIsa, out string es, out string ss, out string rs, out string st)
        {
            es = "*";
            st = "~" + Environment.NewLine;
            string component = savedIsa?.Field(17).StringValue.Trim() ?? "";
            ss = component.Length == 1 && component != es && component != "~" ? component : ":";
            string repetition = savedIsa?.Field(12).StringValue.Trim() ?? "";
            rs = repetition.Length == 1 && !char.IsLetterOrDigit(repetition[0]) && repetition != es && repetition != ss && repetition != "~"
                ? repetition
                : "^";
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
