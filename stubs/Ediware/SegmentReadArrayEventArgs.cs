// Stand-in for the outside Ediware X12 reader types: one segment as read, with its elements.
using System;
using System.Collections.Generic;

namespace Ediware
{
    public class etElement
    {
        public etElement(string data)
        {
            DataAsString = data ?? "";
        }

        public string DataAsString { get; }
    }

    public class SegmentReadArrayEventArgs : EventArgs
    {
        public SegmentReadArrayEventArgs(string segment, List<etElement> elements)
        {
            Segment = segment;
            Elements = elements;
        }

        /// <summary>
        /// The segment tag.
        /// </summary>
        public string Segment { get; }

        /// <summary>
        /// The elements; index 0 is element 01.
        /// </summary>
        public List<etElement> Elements { get; }
    }
}
