using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// No-op plug-in base. Derived plug-ins override only the members they use.
    /// </summary>
    public class VALVARIABasicPlugIn : IValvariaPlugIn
    {
        #region IValvariaPlugIn Members

        /// <summary>
        /// Returns true, so a plug-in that does not override this still counts as initialized.
        /// </summary>
        public virtual bool Initialize(object args)
        {

            //Intenttionally left blank

            //Intended to be overridden in expected derived class to provide
            //  specific implementaiton.
            
            return true;
        }

        public virtual void DoWork(object args)
        {

            //Intenttionally left blank

            //Intended to be overridden in expected derived class to provide
            //  specific implementaiton.
            
        }

        public virtual void Exit()
        {
            //Intenttionally left blank

            //Intended to be overridden in expected derived class to provide
            //  specific implementaiton.
        }

        public virtual object Error { get; set; }

        public virtual void RunCommand(string commandname, object args)
        {

            //Intenttionally left blank

            //Intended to be overridden in expected derived class to provide
            //  specific implementaiton.
        }

        public virtual Guid ID { get; set; }

        /// <summary>
        /// Retrieve Commands that will be exposed on the UI for VALVARIA
        /// </summary>
        /// <returns>The collection of objects containing UI command information</returns>
        public virtual IEnumerable<IValvariaPlugInCommand> GetUICommandList()
        {
            //Intenttionally left blank

            //Intended to be overridden in expected derived class to provide
            //  specific implementaiton.
            
            return new List<IValvariaPlugInCommand>();

        }

        public virtual List<string> ModuleAssemblies
        {
            get
            {
                // A new empty list is built on every read. Items a caller adds are dropped and
                // never shared between reads.
                return new List<string>();
            }
        }

        #endregion
    }
}
