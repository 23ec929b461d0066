/*
 * Reads two hardware identifiers from Windows Management Instrumentation: the processor's
 * ProcessorId and a disk drive's Model string. Both methods query every instance of a WMI class
 * and keep the value from the last instance enumerated. They return an empty string when the query
 * or any property read throws, and they dispose the class and the collection either way.
 */
using System.Management;

namespace Teltavik.Slp.Utils
{
    public class HardInfo
    {
        /// <summary>
        /// 获取Cpu序列号
        /// </summary>
        /// <returns></returns>
        public static string GetCpuId()
        {
            string strCpuId = "";
            ManagementClass mc = null;
            ManagementObjectCollection moc = null;
            try
            {
                mc = new ManagementClass("Win32_Processor");
                moc = mc.GetInstances();
                // With several processors, each pass overwrites the result, so only the last
                // instance's value is returned; with no instances the result stays empty.
                foreach (ManagementObject mo in moc)
                {
                    strCpuId = mo.Properties["ProcessorId"].Value.ToString();
                }
            }
            catch
            {
                // A null property value makes ToString throw and lands here, which discards any
                // value already read from an earlier instance.
                strCpuId = "";
            }
            finally
            {
                if (mc != null) mc.Dispose();
                if (moc != null) moc.Dispose();
            }
            return strCpuId;
        }

        /// <summary>
        /// 获取硬盘型号
        /// </summary>
        /// <returns></returns>
        public static string GetDiskId()
        {
            string strDiskVerId = "";
            ManagementClass mc = null;
            ManagementObjectCollection moc = null;
            try
            {
                mc = new ManagementClass("Win32_DiskDrive");
                moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    strDiskVerId = mo.Properties["Model"].Value.ToString();
                }
            }
            catch
            {
                strDiskVerId = "";
            }
            finally
            {
                if (mc != null) mc.Dispose();
                if (moc != null) moc.Dispose();
            }
            return strDiskVerId;
        }
    }
}
