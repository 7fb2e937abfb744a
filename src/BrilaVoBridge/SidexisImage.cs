using System;
using System.Collections.Generic;

namespace BrilaVoBridge
{
    /// <summary>
    /// An image file that Sidexis exported to this program.
    /// </summary>
    public class SidexisImage
    {
        public string FilePath { get; set; }
    }

    public class SidexisImageArgs : EventArgs
    {
        public List<SidexisImage> Images { get; set; }
    }
}
