/*
 * Collects recut message items in insertion order and turns them into one Messages batch. Three
 * Add overloads each build an item from a different subset of tags, always setting type, reference
 * and severity. GenerateMessages then converts every item through its own GenerateMessage, keeping
 * order.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using System.Collections.Generic;
    using System.Linq;
    using PSCMessageContract;

	class VALVARIAPimsRecutMessageItemList
	{
	    private readonly List<VALVARIAPimsRecutMessageItem> _items = new List<VALVARIAPimsRecutMessageItem>();
	    /// <summary>
	    /// Returns the live backing list, so callers can add, remove or reorder entries directly.
	    /// </summary>
	    public List<VALVARIAPimsRecutMessageItem> Items { get { return _items; } }

	    public void Add(string crudeTag, string cutTag, string propTag, VALVARIAPimsRecutMessageType type, int myRef, Severity severity)
        {
            var newMsg = new VALVARIAPimsRecutMessageItem
            {
                CrudeTag = crudeTag,
                CutTag = cutTag,
                PropTag = propTag,
                Type = type,
                MsgRef = myRef,
                Severity = severity
            };
            _items.Add(newMsg);
        }
	    /// <summary>
	    /// CutTag and PropTag are not assigned here and keep the item's default values.
	    /// </summary>
	    public void Add(string crudeTag, VALVARIAPimsRecutMessageType type, int myRef, Severity severity)
	    {
	        var newMsg = new VALVARIAPimsRecutMessageItem
	        {
	            CrudeTag = crudeTag,
	            Type = type,
	            MsgRef = myRef,
                Severity = severity
	        };
	        _items.Add(newMsg);
	    }
	    /// <summary>
	    /// CrudeTag is left at its default.
	    /// </summary>
	    public void Add(string cutTag, string propTag, VALVARIAPimsRecutMessageType type, int myRef, Severity severity)
	    {
	        var newMsg = new VALVARIAPimsRecutMessageItem
	        {
	            CutTag = cutTag,
	            PropTag = propTag,
                MsgRef = myRef,
            	Type = type,
                Severity = severity
	        };
	        _items.Add(newMsg);
	    }

	    public Messages GenerateMessages()
	    {
	        var messages = new Messages();
	        // Stamped with local time, not UTC.
	        messages.DateCreated = System.DateTime.Now;
	        messages.Sender = "VALVARIA";
	        messages.MessageList = new List<Message>();
            // ToList iterates a copy, so the loop never runs over the live list.
            Items.ToList().ForEach(item => { messages.MessageList.Add(item.GenerateMessage());});
	        return messages;
	    }
	}
}
