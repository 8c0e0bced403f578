/*
 * Declares a filter contract that returns untyped object lists of groups, items and customized
 * items.
 */
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure {
    public interface IItemFilter {
        List<object> GetDisplayGroup();
        List<object> GetDisplayItems();
        List<object> GetCustomerizedItems( VALVARIAFilterItemType itemType );
    }
}
