using SELBERO.BaseUI.Classes;

namespace SELBERO.BaseUI
{
    /// <summary>
    /// Binds controls to DTM variables: each UIDataItem reports the attributes it was asked for,
    /// and writes go through it to the DTM's data objects.
    /// </summary>
    public interface IBaseDisplayManager
    {
        UIDataItem AddUIDataItem(enumDataset dataset, string variable, string scope, General.Action<UIDataItem, enumVarAttribute> updatecallback, params enumVarAttribute[] attributelist);
        UIDataItem AddUIDataItem(enumDataset dataset, string variable, General.Action<UIDataItem, enumVarAttribute> updatecallback, params enumVarAttribute[] attributelist);
        /// <summary>The menu in whose name the controls of this display write.</summary>
        string WriteMenuName { get; }
        /// <summary>False when the variable is unknown, read-only or the value does not fit it.</summary>
        bool WriteVariable(enumDataset dataset, string menuname, string variable, object value);
    }

    /// <summary>A control that a container binds to its display manager.</summary>
    public interface IBaseVariableManager
    {
        void InitializeControl(Container.FDTCWSDKGuiContainer container);
    }

    /// <summary>A control that follows the container's connection state and language.</summary>
    public interface IBaseVariableManager2
    {
        void OnConnectionStatusChange(bool connected);
        void OnLanguageIdChange(int languageid);
    }
}
