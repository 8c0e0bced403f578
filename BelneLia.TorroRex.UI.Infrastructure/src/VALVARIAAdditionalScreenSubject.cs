namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Represents a subject for additional VALVARIA screens.
    /// </summary>
    public class VALVARIAAdditionalScreenSubject : VALVARIAScreenSubject
    {
        public virtual string AdditionalString { get; set; }
        /// <summary>
        /// This is separate from the inherited ScreenFactoryKey, which stays empty here.
        /// </summary>
        public virtual string FactoryKey { get; set; }
    }
}
