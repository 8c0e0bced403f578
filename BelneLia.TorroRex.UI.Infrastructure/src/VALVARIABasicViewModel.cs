/*
 * Provides the default view model for navigation tree nodes. It owns a Children tree that is
 * searched by type or by DataId, a Commands list, a Guid identity created for each instance, and
 * services resolved through an injected Unity container. Most members are virtual and return empty
 * or constant defaults that derived view models can override. Two static helpers check pane names
 * and rewrite them into identifier form. The lower part of the file defines plain containers for
 * command parameters and results.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Unity;
using System.Windows;
using System.Collections.ObjectModel;


namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// This is the view model for all the controls inside tree navigation
    /// </summary>
    public class VALVARIABasicViewModel : IValvariaViewModel
    {
        #region ctors

        /// <summary>
        /// Each instance starts with its own random DataId, and it keeps it until a caller assigns
        /// another one, as screen initialization does for view models found by SID.
        /// </summary>
        public VALVARIABasicViewModel()
        {
            Children = new ObservableCollection<IValvariaViewModel>();
            Commands = new ObservableCollection<KeyValuePair<string, ICommand>>();
            DataId = Guid.NewGuid();
        }

        #endregion

        /// <summary>
        /// Unity fills a [Dependency] property when the object is resolved or built up through the
        /// container. An instance created with new has a null container until one is assigned.
        /// </summary>
        [Dependency]
        public IUnityContainer UnityContainer
        {
            get { return _container; }
            set { _container = value; }
        }

        #region Member variables
        
        /// <summary>
        /// _ScreenOpened will be TRUE if the screen is currently opened,
        /// used with screen handling.
        /// </summary>
        private bool _ScreenOpened;

        #endregion

        #region Member variables

        /// <summary>
        /// The unity container used to resolve services
        /// </summary>
        protected IUnityContainer _container;

        #endregion

        public virtual bool IsDirty { get; set; }

        public bool ScreenOpened
        {
            get
            {
                return this._ScreenOpened;
            }
            set
            {
                _ScreenOpened = value;
            }
        }

        public virtual Guid DataId { get; set; }

        private IValvariaViewModel _parent;
        public virtual IValvariaViewModel Parent
        {
            get { return _parent; }
            set
            {
                IValvariaViewModel old = _parent;
                IValvariaViewModel newParent = value;
                // The field is assigned before the hook runs, so an override already sees Parent
                // equal to newParent. The hook runs even when the same parent is set again.
                _parent = value;
                OnParentChanged(old, newParent);
            }
        }

        protected virtual void OnParentChanged(IValvariaViewModel oldParent, IValvariaViewModel newParent)
        {
        }

        public virtual ObservableCollection<IValvariaViewModel> Children { get; set; }

        public virtual bool IsLoaded { get; set; }


        public virtual void Load()
        {
            //intentionally left blank
        }

        public virtual string Name { get; set; }

        public virtual void SetDataObject(object data)
        {
            //intentionally left blank
        }

        public virtual VALVARIANodeConfig NodeConfig { get; set; }
        
        public virtual object GetDataObject()
        {
            return null;
        }

        #region IAFAMViewModel Members

        public virtual ObservableCollection<KeyValuePair<string, ICommand>> Commands { get; set; }

        #endregion

        #region IAFAMScreenViewModel Members

        public virtual void GetPaneName(List<string> names)
        {
            //intendly left blank
        }

        /// <summary>
        /// A legal name is non-empty, starts with a letter or underscore, and contains only
        /// letters, digits and underscores. For example, "Pane_1" is true, "1Pane" fails on its
        /// first character, and "My Pane" fails at the space.
        /// </summary>
        public static bool IsLegalPaneName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            if (!Char.IsLetter(name[0]) && name[0] != '_')
                return false;

            int position = 0;
            foreach (char c in name)
            {
                position++;
                if (c == '_' || Char.IsLetter(c))
                {
                    continue;
                }

                if (position == 1)
                    return false;
                if (!Char.IsDigit(c))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// This returns legal names unchanged. Otherwise each character is kept or replaced by its
        /// hex code. For example, "My Pane" becomes "My0x20Pane" because the space is 32. An empty
        /// string returns empty, and a null name throws when the loop runs.
        /// </summary>
        public static string MakeLegalPaneName(string name)
        {
            if (IsLegalPaneName(name))
                return name;

            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (char c in name)
            {
                if (first)
                {
                    // The underscore is inserted before the first character, which is then handled
                    // by the code below. So "1a" becomes "_1a", and "-a" becomes "_0x2da".
                    if ((!Char.IsLetter(c)) && c != '_')
                        sb.Append('_');
                    first = false;
                }
                if (c == '_' || Char.IsLetterOrDigit(c))
                {
                    sb.Append(c);
                    continue;
                }
                // Replaces the character with its hexadecimal code
                int ch = Convert.ToInt32(c);
                // The character's code is written in lowercase hex with an "0x" prefix, for
                // example '.' (46) becomes "0x2e". Because the result contains only letters and
                // digits, the rewritten name passes IsLegalPaneName.
                sb.Append(String.Format(CultureInfo.InvariantCulture, "0x{0:x}", ch));
            }
            return sb.ToString();
        }

        #endregion

        public string Type { get; set; }

        public virtual void UpdateChildren()
        {
        }

        public virtual void Clear()
        {
        }

        public virtual IValvariaUnitSet GetCurrentUnitSet()
        {
            // This returns null only when no container has been injected. Otherwise it reads the
            // units of the document's current case.
            if (UnityContainer != null)
            {
                return this.UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase().CurrentUnits;
            }
            return null;
        }

        public virtual void BuildData()
        {
            // The base build only clears IsDirty.
            this.IsDirty = false;
        }

        public IValvariaComponentList GetComponentList()
        {
            // Unlike GetCurrentUnitSet, this method does not check for a null container.
            return this.UnityContainer.Resolve<IValvariaComponentList>();
        }

        public Dictionary<int, double> ColumnWidthSetting { get; set; }

        public virtual bool IsEnable
        {
            get { return true; }
        }

        public virtual bool? IsMolecularMethod { get; set; }

        public virtual bool IsMcEnable
        {
            get { return true; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is fine tune.
        /// </summary>
        /// <value><c>true</c> if this instance is fine tune; otherwise, <c>false</c>.</value>
        public virtual bool? IsFineTune
        {
            // The getter always reads true and assignments are discarded, so setting IsFineTune
            // has no effect in this class.
            get { return true; }
            set { }
        }

        public virtual string SelectedMolecularLibrary { get; set; }
        public virtual string[] ListMolecularLibrary { get; set; }

        public virtual bool? IsLibraryEnableEdit { get; set; }



        #region IValvariaCommandRunner Members

        public virtual void RunCommand(string commandname, object args)
        {
            //intently left blank.

        }

        /// <summary>
        /// Determine whether the specified command can be run
        /// </summary>
        /// <param name="commandname">The command name.</param>
        /// <param name="args">object argument</param>
        /// <returns></returns>
        public virtual bool CanRunCommand(string commandname, object args)
        {
            // Only the two character-match commands are refused by default. A null command name is
            // allowed.
            if (commandname != null)
            {
                if (commandname.Equals("CharacterMatchCut") || commandname.Equals("CharacterMatchWholeCrude"))
                    return false;
            }
            return true;
        }

        #endregion

        public event EventHandler<EventArgs> StatusChanged;
        public virtual void RaiseStatusChanged()
        {
            if (StatusChanged != null)
            {
                StatusChanged(this, new EventArgs());
            }
        }

        public virtual bool CanBuildData(object changesource)
        {
            return true;
        }

        public virtual bool? IsForceEnable { get; set; }

        public virtual bool ResetCommand(string commandname, ICommand cmd)
        {
            return false;
        }

        public virtual string SID
        {
            get { return "BasicViewModel"; }
        }


        /// <summary>
        /// The comparison is ordinal against SID. In this class SID is the constant
        /// "BasicViewModel", so a null sid gives false.
        /// </summary>
        public virtual bool IsMatchSID(string sid)
        {
            return string.Equals(sid, this.SID);
        }

        /// <summary>
        /// With no container, every item is cleared. In RefSys mode, a non-empty menu loses its
        /// first item and gets a separator at the end, so [A, B, C] becomes [B, C, separator]. In
        /// any other mode the menu is cleared.
        /// </summary>
        public virtual void HandleNodeContextMenu(ContextMenu contextMenuToShow)
        {
            if (UnityContainer == null)
            {
                contextMenuToShow.Items.Clear();
                return;
            }
            IValvariaOptions options = this.UnityContainer.Resolve<IValvariaOptions>();
            if (options.RunMode == VALVARIARunMode.RefSys)
            {
                Separator sp = new Separator();
                if (contextMenuToShow.Items.Count > 0)
                {
                    contextMenuToShow.Items.RemoveAt(0);
                    contextMenuToShow.Items.Add(sp);
                }
            }
            else
            {
                contextMenuToShow.Items.Clear();
            }
        }

        public virtual void ClearData()
        {
            //intentionally left blank
        }

        public virtual IValvariaCommonControl GetViewModelControl()
        {
            // The lookup name is the view model's Type plus "Control", so a Type of "Feed"
            // resolves the registration named "FeedControl".
            return this.UnityContainer.Resolve<IValvariaCommonControl>(Type + "Control");
        }

        public virtual string GetCommandString(string commandname)
        {
            return string.Empty;
        }

        private bool _suppressAssayChangeEvent;
        public void SuppressAssayChangeEvent(bool suppress)
        {
            // This flag is only stored here. Derived view models read it through
            // IsSuppressAssayChangeEvent.
            this._suppressAssayChangeEvent = suppress;
        }

        protected bool IsSuppressAssayChangeEvent
        {
            get
            {
                return this._suppressAssayChangeEvent;
            }
        }

        public virtual ICommand GetCommand(string commandname)
        {
            return null;
        }

        public virtual string GetDataString(object datasetting)
        {
            return string.Empty;
        }

        public virtual IValvariaViewModel GetChildByType(string childtype)
        {
            // Direct children are checked first, then each child's subtree is searched in order. A
            // match at the first level therefore wins, but deeper levels are searched one child at
            // a time, not level by level. The result is null when nothing matches.
            IValvariaViewModel curvm = Children.FirstOrDefault(vm => string.Equals(vm.Type, childtype));
            if (curvm == null)
            {
                foreach (IValvariaViewModel childvm in Children)
                {
                    IValvariaViewModel targetvm = childvm.GetChildByType(childtype);
                    if (targetvm != null)
                    {
                        return targetvm;
                    }
                }
            }
            return curvm;
        }

        public virtual IValvariaViewModel GetChildByUUID(Guid vmid)
        {
            // This uses the same search order as GetChildByType but matches on DataId. Equals
            // compares the two Guid values, not references.
            IValvariaViewModel curvm = Children.FirstOrDefault(vm => Equals(vm.DataId, vmid));
            if (curvm == null)
            {
                foreach (IValvariaViewModel childvm in Children)
                {
                    IValvariaViewModel targetvm = childvm.GetChildByUUID(vmid);
                    if (targetvm != null)
                    {
                        return targetvm;
                    }
                }
            }
            return curvm;
        }

        #region IValvariaEventSubscriber

        // exposes the generic event subscriber of this view model
        public IValvariaEventSubscriber EventSubscriber { get; protected set; }

        /// <summary>
        /// Sets the event subscriber of this view model
        /// </summary>
        /// <param name="eventSubscriber">The event subscriber</param>
        public virtual void SetEventSubscriber(IValvariaEventSubscriber eventSubscriber)
        {
            EventSubscriber = eventSubscriber;
        }
        #endregion
    }

    #region Command Support Infrastructure

    /// <summary>
    /// The input and output objects are created with the command and have no setters, so callers
    /// fill them through AddParameter instead of replacing them.
    /// </summary>
    public class VALVARIAViewModelCommand
    {
        public string Name { get; set; }
        

        public VALVARIAViewModelCommandInput Input
        {
            get
            {
                return _input;
            }
        }

        public VALVARIAViewModelCommandOutput Output
        {
            get
            {
                return _output;
            }
        }

        private VALVARIAViewModelCommandInput _input = new VALVARIAViewModelCommandInput();
        private VALVARIAViewModelCommandOutput _output = new VALVARIAViewModelCommandOutput();
    }

    public class VALVARIAViewModelCommandInput : VALVARIAViewModelCommandBase
    {
    }

    public class VALVARIAViewModelCommandOutput : VALVARIAViewModelCommandBase
    {
    }

    public abstract class VALVARIAViewModelCommandBase
    {
        private List<Object> _parameters = new List<object>();

        /// <summary>
        /// This exposes the live list, so enumerators see parameters added later but cannot add
        /// their own.
        /// </summary>
        public IEnumerable<Object> Parameters
        {
            get
            {
                return _parameters;
            }
        }

        public void AddParameter(Object parameter)
        {
            _parameters.Add(parameter);
        }

        public int ParameterLength
        {
            get
            {
                return _parameters.Count;
            }
        }
    }


    /// <summary> 
    /// Command General Result Class for viewmodel commands.
    /// Derived classes can add additional members with public accessors to add data.
    /// </summary>
    public class VALVARIACommandGeneralResult
    {
        public object Parameter {get;set;}
        public object Result {get;set;}
    }



    /// <summary> 
    /// Command Complex Result Class for viewmodel commands.
    /// Derived classes can add additional members with public accessors to add data.
    /// </summary>
    public class VALVARIACommandComplexResult
    {
        /// <summary>
        /// Both lists start empty and are public fields, so callers add to them or replace them
        /// directly.
        /// </summary>
        public List<object> Parameters = new List<object>();
        public List<object> Results = new List<object>();
    }

 /// <summary> 
    /// Command Runner Class for PluginEntry Command Binding
    /// </summary>
    public class VALVARIACommandRunner
    {
        public object InputParameters { get; set; }
        public object OutParameters {get;set;}
    }

    #endregion
}
