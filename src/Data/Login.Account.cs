/*
 * Adds message, id and username fields to the Login response.
 */
using System;

namespace Garlalin.Data
{
    public partial class Login
    {
        public String msg { get; set; }
        public String id { get; set; }
        public String username { get; set; }
    }
}
