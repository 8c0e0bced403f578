/*
 * Screen subject whose constructor sets its key to the blend screen factory; it carries a list of
 * source assay ids that stays null until a caller assigns one.
 */
using BelneLia.TorroRex.Infrastructure;
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIABlendManagerScreenSubject : VALVARIAScreenSubject
    {
        public List<Guid> SourceAssaysID { get; set; }
        public VALVARIABlendManagerScreenSubject()
        {
            ScreenFactoryKey = VALVARIAScreenFactoryKeys.BlendScreenFactory;
        }
    }
}
