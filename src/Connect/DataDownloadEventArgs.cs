/*
 * Carries one DataDownload result as an untyped object; null data means the request failed, and
 * listeners type-test it before casting.
 */
using System;

namespace Garlalin.Connect
{
    public class DataDownloadEventArgs : EventArgs
    {

        public object data { get; private set; }

        public DataDownloadEventArgs(object data)
        {
            this.data = data;
        }

        public DataDownloadEventArgs()
        {
            this.data = null;
        }
    }
}
