/*
 * Starts the first of three connection tool executables found under the Program Files folder
 * returned by UserUtil, checking them in a fixed order. It reports through AssertUtil.DebugAssert
 * when none exists or when the check or start throws.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Agilent.SA.Utils
{
    public static class ConnectionExpertUtil
    {
        public static void RunConnectionExpert()
        {
            string programFilesPath = UserUtil.GetProgramFilesPath();
            try
            {
                if (File.Exists(programFilesPath + @"\Agilent\IO Libraries Suite\ACE2-UI.exe"))
                {
                    Process.Start(programFilesPath + @"\Agilent\IO Libraries Suite\ACE2-UI.exe");
                }
                else if (File.Exists(programFilesPath + @"\Agilent\IO Libraries Suite\Agilent.TMFramework.Connectivity.AceApplication.exe"))
                {
                    Process.Start(programFilesPath + @"\Agilent\IO Libraries Suite\Agilent.TMFramework.Connectivity.AceApplication.exe");
                }
                else if (File.Exists(programFilesPath + @"\Agilent\IO Libraries Suite\AgilentConnectionExpert.exe"))
                {
                    Process.Start(programFilesPath + @"\Agilent\IO Libraries Suite\AgilentConnectionExpert.exe");
                }
                else
                {
                    // Nothing is launched in this case; the failure is logged and the method
                    // returns normally.
                    AssertUtil.DebugAssert("External source control", false, "Can not start Connection Expert", "");
                }
            }
            catch (Exception ex)
            {
                AssertUtil.DebugAssert("Run Connection Expert", false, "Can not start Connection Expert", ex.ToString());
            }
        }
    }
}
