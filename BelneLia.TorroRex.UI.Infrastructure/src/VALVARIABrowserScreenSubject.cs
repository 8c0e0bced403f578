/*
 * Screen subject carrying a Uri; it keeps the base's empty factory key.
 */
using BelneLia.TorroRex.Infrastructure;
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIABrowserScreenSubject : VALVARIAScreenSubject
    {
        public Uri Uri { get; set; }
    }
}
