namespace Agilent.SA.Instrument
    {
    // @EnumName=ControlType
    public enum ControlType
        {
        /// <summary>
        /// Members take implicit values 0 to 7 in order, so inserting one renumbers every member
        /// after it.
        /// </summary>
        EditBox,        // @ShortName=EditBox
        EditBoxSpin,    // @ShortName=EditBoxSpin
        CheckBox,       // @ShortName=CheckBox
        Radio,          // @ShortName=Radio
        ListBox,        // @ShortName=ListBox
        ComboBox,       // @ShortName=ComboBox
        Button,         // @ShortName=Button

        Unknown         // @ShortName=Unknown
        }


    }
