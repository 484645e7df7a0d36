/*
 * Pairs a startup exception with string key/value details, gathered in
 * BramezoGlobals.StartupErrors.
 */
using System;
using System.Collections.Generic;

namespace EvriLia.Shared
{
    public class StartUppError
    {
        public Dictionary<string, string> Logic { get; set; }
        public Exception Ex { get; set; }
    }
}
