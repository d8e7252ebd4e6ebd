/*
 * Debug console commands that print, save and erase the data held by the RecordsProvider; each
 * command fetches the provider from the service locator on every call.
 */
using System;

namespace Briralio
{
    public static class Console_RecordsProvider
    {
        #region CUDLR Commands

        #region Debug
        [CUDLR.Command("print records", "prints records data", true)]
        public static void PrintRecordsData()
        {
            var data = ServiceLocator<RecordsProvider>.GetService().GetRecordsData();
            // If the provider returns null records data, nothing is logged.
            if (data != null)
                CUDLR.Console.Log(data.GetPrintedList());
        }

        [CUDLR.Command("save records", "save records data", true)]
        public static void SaveRecordsData()
        {
            ServiceLocator<RecordsProvider>.GetService().Save();
        }

        [CUDLR.Command("clear records", "clears records data", true)]
        public static void ClearRecordsData()
        {
            ServiceLocator<RecordsProvider>.GetService().EraseData();
        }

        [CUDLR.Command("clear record", "clears specific record data", true)]
        public static void ClearSpecificRecordsData(string[] args)
        {
            // Without an argument the command does nothing.
            if (args.Length <= 0)
                return;

            string recordTypeString = args[0];
            // Only args[0] is used. Enum.Parse here is case-sensitive and throws an
            // ArgumentException when the text names no RecordType, so nothing gets erased in that
            // case.
            RecordType recordTypeEnum = (RecordType)Enum.Parse(typeof(RecordType), recordTypeString);
            ServiceLocator<RecordsProvider>.GetService().EraseData(recordTypeEnum);
        }
        #endregion

        #endregion
    }
}
