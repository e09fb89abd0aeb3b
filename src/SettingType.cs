
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enum der SettingTypen
    /// </summary>
    public enum SettingType
    {
        /// <summary>
        /// User settings JSON stores these by name, and GetCurrentUserSettings matches the
        /// lower-cased names. Form and NumericInt are read back as TextBox.
        /// </summary>
        [LocalEnumDescription("SettingTypeDropDown")]
        DropDown = 0,
        [LocalEnumDescription("SettingTypeTextBox")]
        TextBox = 1,
        [LocalEnumDescription("SettingTypeCheckBox")]
        CheckBox = 2,
        [LocalEnumDescription("SettingTypeRadioGroup")]
        RadioGroup = 3,
        [LocalEnumDescription("SettingTypeLabel")]
        Label = 4,
        [LocalEnumDescription("SettingTypeForm")]
        Form = 5,
        /// <summary>
        /// Ein dropdown von Integer-Typen mit einem Label (der zuerst anzugebende String) auf der linken Seite.
        /// </summary>
        NumericInt = 6
    }
}
