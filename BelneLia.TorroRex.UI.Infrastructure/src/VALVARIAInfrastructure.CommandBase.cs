/*
 * Declares the view-model contract for a tree of nodes, where each node links to a Parent and
 * Children and loads and builds its data. Commands are named by strings: callers check one with
 * CanRunCommand, run it with RunCommand, and can swap its ICommand through ResetCommand.
 * StatusChanged, fired through RaiseStatusChanged, tells listeners that a node's state has
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;


namespace BelneLia.TorroRex.UI.Infrastructure {
    /// <summary>
    /// Model object's common interface
    /// </summary>
    public interface IValvariaViewModel {
        bool IsDirty { get; set; }
        Guid DataId { get; set; }
        IValvariaViewModel Parent { get; set; }
        ObservableCollection<IValvariaViewModel> Children { get; set; }
        bool IsLoaded { get; set; }

        void Load();

        string Name { get; set; }

        /// <summary>
        /// The data object is untyped both in and out, so each implementation must cast to the type
        /// it expects.
        /// </summary>
        void SetDataObject(object data);

        VALVARIANodeConfig NodeConfig { get; }

        object GetDataObject();
        ObservableCollection<KeyValuePair<String, ICommand>> Commands { get; }

        string Type { get; set; }

        void UpdateChildren();

        void Clear();

        void BuildData();
        bool IsEnable { get; }
        void RunCommand(String commandname, Object args);

        bool CanRunCommand(String commandname, Object args);
        event EventHandler<EventArgs> StatusChanged;

        void RaiseStatusChanged();

        bool CanBuildData(object changesource);
        bool ResetCommand(string commandname, ICommand cmd);

        string SID { get; }
        bool IsMatchSID(string sid);

        void HandleNodeContextMenu(System.Windows.Controls.ContextMenu contextMenuToShow);

        void ClearData();

        IValvariaCommonControl GetViewModelControl();

        string GetCommandString(string commandname);

        ICommand GetCommand(string commandname);

        string GetDataString(Object datasetting);

        /// <summary>
        /// Children can be found either by their Type string or by the Guid passed as vmid.
        /// </summary>
        IValvariaViewModel GetChildByType(string childtype);

        IValvariaViewModel GetChildByUUID(Guid vmid);

        void SetEventSubscriber(IValvariaEventSubscriber eventSubscriber);
    }
}
