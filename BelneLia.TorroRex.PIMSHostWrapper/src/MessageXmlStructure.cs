/*
 * Defines the data-contract shape of a message document: a root serialized as "Messages" carrying
 * a creation time, a sender and a list whose items are written as "Message" elements, each with
 * text, a numeric reference and a severity.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    [DataContract(Name = "Messages")]
    public class VALVARIAMessageXmlStructure
    {
        [DataMember]
        public DateTime DateCreated { get; set; }

        [DataMember]
        public VALVARIAMessageMessageList<VALVARIAMessageMessage> MessageList { get; set; }

        [DataMember]
        public String Sender { get; set; }
    }

    [CollectionDataContract(Name = "MessageList", ItemName = "Message")]
    public class VALVARIAMessageMessageList<VALVARIAMessageMessage> : List<VALVARIAMessageMessage>
    {
    }

    [DataContractAttribute]
    public class VALVARIAMessageMessage
    {
        [DataMember]
        public String MessageText { get; set; }

        [DataMember]
        public int MsgRef { get; set; }

        /// <summary>
        /// Code uses the name Severity, but serialized data carries this member as SeverityEnum.
        /// </summary>
        [DataMember(Name = "SeverityEnum")]
        public VALVARIAMessageSeverityEnum Severity { get; set; }
    }
}
