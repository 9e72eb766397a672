/*
 * Holds a version response: a version string and a url.
 */
using System;

namespace Garlalin.Data
{
    public class GetVersion
    {
        public String version { get; set; }
        public String url { get; set; }
    }
}
