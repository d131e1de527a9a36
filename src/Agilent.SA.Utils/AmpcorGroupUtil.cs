/*
 * Shows and dismisses a modal break dialog between the ranges of a grouped correction sweep.
 * PromptBreakMessage reads the range start, stop, file-list and current-range-number parameters
 * from the data dictionary, builds text for the range being entered and the one just finished, and
 * returns true only when the dialog result is OK. CloseBreakMessage finds that dialog by its title
 * and either clicks its resume button or sends it a close command, then clears the break flag in
 * the same dictionary. Both methods use the same title resource, so the title given to Show and
 * the one searched for must stay in step.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Agilent.SA.WindowsAPI;
using Agilent.SA.Utils;
using Agilent.SA.Application;
using Agilent.SA.InstInterfaces;
using Keysight.SA.Data;
using Agilent.SA.SystemInternal;
using Keysight.Ccl.Api.UI;

namespace Agilent.SA.Utils
{
    public static class AmpcorGroupUtil
    {
        /// <summary>
        /// Sending this message to a button handle makes the button act as if it had been clicked.
        /// </summary>
        private const int BM_CLICK = 0x00F5;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string lclassName, string windowTitle);
        
        public static bool PromptBreakMessage(IDataDictionary data, string resumeKey, string stopKey)
        {
            IFrequencyParameterArray rangeStart = data.SafeGet<IFrequencyParameterArray>("AmpcorGroupRangeStart");
            IFrequencyParameterArray rangeStop = data.SafeGet<IFrequencyParameterArray>("AmpcorGroupRangeStop");
            IListParameterArray rangeFile = data.SafeGet<IListParameterArray>("AmpcorGroupRangeCorrFile");
            IIntParameter rangeNumber = data.SafeGet<IIntParameter>("AmpcorGroupRangeNum");
            // The range number is zero-based; for range 0 the previous index is -1,
            // GetRangeDetails returns "" and only the "Now Entering" part is shown.
            string lastRange = GetRangeDetails(rangeStart, rangeStop, rangeFile, rangeNumber.Value-1);
            string currRange = GetRangeDetails(rangeStart, rangeStop, rangeFile, rangeNumber.Value);
            
            string breakMsg = "Now Entering - " +  currRange;
            if (lastRange != "")
            {
                breakMsg += "-----\r\n";
                breakMsg += "Just Finished - " +  lastRange; 
            }

            // The dialog shows a one-based number, so index 2 is shown as "Range 3".
            int rangeNum = rangeNumber.Value + 1;
            System.Windows.Forms.DialogResult breakResult = Agilent.SA.Instrument.Shared.Utils.AmpcorGroupBreakForm.Show(MessageResource.MsgCorrGroupBreakHeader, "Range " + rangeNum,resumeKey, stopKey, breakMsg);
            return breakResult == DialogResult.OK;
        }

        private static string GetRangeDetails(IFrequencyParameterArray rangeStart, IFrequencyParameterArray rangeStop, IListParameterArray rangeFile, int range)
        {
            if(range < 0)
            {
                return "";
            }
            double startFreq = (rangeStart)[range].Value;
            double stopFreq = (rangeStop)[range].Value;
            string startFreqStr = Agilent.SA.Instrument.Shared.Utils.UnitString.DoubleToFrequencyString(startFreq, true, 5) + Agilent.SA.Instrument.Shared.Utils.UnitString.FreqUnitString(startFreq);
            string stopFreqStr =  Agilent.SA.Instrument.Shared.Utils.UnitString.DoubleToFrequencyString(stopFreq, true, 5) + Agilent.SA.Instrument.Shared.Utils.UnitString.FreqUnitString(stopFreq);
            string rangeDetails = "Range "+ (range + 1) +":\r\n\r\nStart Freq: " + startFreqStr+"\r\nStop Freq: " + stopFreqStr + "\r\n\r\n";
            // Eight file slots are read per range and empty names are skipped, so files only in
            // slots 1 and 3 are listed as "File 1" and "File 3".
            for(int i =0; i < 8;i++)
            {
                string fileName = ((rangeFile)[range]).Value[i].ToString();
                rangeDetails += fileName != "" ? "File " + (i+1)+": "+fileName+ "\r\n\r\n" : "";
                           
            }
            return rangeDetails;
        }

        public static bool CloseBreakMessage(IDataDictionary data, bool resume, bool forceCloseMsg = false)
        {
            bool setEvent = false;
            IBooleanParameter inBreak = data.SafeGet<IBooleanParameter>("IsAmpcorGroupBreak");
            if (forceCloseMsg || inBreak.Value)
            {
                IntPtr windowHandle = WinUser32.FindWindow(null, MessageResource.MsgCorrGroupBreakHeader);
                if (windowHandle != System.IntPtr.Zero)
                {
                    if (resume)
                    {
                        // The button is looked up among the dialog's children by its caption text.
                        IntPtr buttonHandle = FindWindowEx(windowHandle, IntPtr.Zero, null, MessageResource.MsgCorrGroupFreqScanResumeScan);
                        WinUser32.SendMessageA(buttonHandle, BM_CLICK, System.IntPtr.Zero, System.IntPtr.Zero);
                    }
                    else
                    {
                        WinUser32.SendMessageA(windowHandle, (int)WinUser32.WindowMessages.WM_SYSCOMMAND, (IntPtr)(int)WinUser32.GenericSystemCommands.SC_CLOSE, System.IntPtr.Zero);
                    }
                    setEvent = true;
                }
                // The flag is cleared whenever this branch runs, even when no window was found;
                // the return value reports only whether a message was sent.
                inBreak.Value = false;
            }
            return setEvent;
        }
    }
}
