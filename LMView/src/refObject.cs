using com.dalrodor.modbus.util;

namespace LMView
{
    /// <summary>
    /// What every LittleMasterDevice shares: the main window that owns its dialogs, the Modbus link
    /// to the logger and the batch configuration read from it.
    /// </summary>
    public class refObject
    {
        public static LMView lmView;
        protected static modbus objModbus = new modbus();
        protected static BatchConfiguration objBatchConfiguration = new BatchConfiguration();
    }
}
