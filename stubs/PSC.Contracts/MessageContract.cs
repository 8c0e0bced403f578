// Stands in for the PIMS service's message data contracts (namespace PSCMessageContract).
namespace PSCMessageContract
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    public enum Severity { INFO, Informational, Warning, Error }

    [DataContract]
    public class Message
    {
        [DataMember] public string MessageText { get; set; }
        [DataMember] public int MsgRef { get; set; }
        [DataMember] public Severity SeverityEnum { get; set; }
    }

    [DataContract]
    public class Messages
    {
        [DataMember] public DateTime DateCreated { get; set; }
        [DataMember] public string Sender { get; set; }
        [DataMember] public List<Message> MessageList { get; set; }
    }
}
