/*
 * Verifies that required files and registered COM classes are present, and tries to re-register
 * COM classes that fail. FileItem searches a fixed list of folders for its file and, once it finds
 * it, stores the full path in FileName; ComItem relies on that path when it runs regsvr32. ComItem
 * first proves its class can be instantiated by CLSID and only then checks the file. ItemContainer
 * runs Check or CheckAndRepair over its items in insertion order and stops at the first failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using log4net;

namespace MessageLock.Utils.Checking
{
    public class FileItem : ICheckableItem
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(FileItem));

        #region ICheckableItem Members
        string mFileName;
        /// <summary>
        /// Set after a search finds nothing. From then on Check returns false at once, so a file
        /// that appears later is never picked up by this instance.
        /// </summary>
        private bool mAlwaysFailed = false;

        public virtual bool Check()
        {
            var result = false;
            if (mAlwaysFailed)
                return result;

            // Candidate folders are tried in this order, and the first one that holds the file
            // wins.
            var paths = new[] { "", Paths.CommonSyvonixFolder, Classes.Utility.Helpers.GetSelfPath(), Environment.GetFolderPath(Environment.SpecialFolder.System) };
            foreach (var path in paths)
            {
                var filepath = Path.Combine(path, mFileName);
                Log.Debug(string.Format("Check file exists {0}", filepath));
                if (File.Exists(filepath))
                {
                    // After this, later calls combine each folder with a rooted path, which
                    // Path.Combine returns unchanged, so the found file is tested directly.
                    mFileName = filepath;
                    result = true;
                    break;
                }
            }
            if(!result)
                mAlwaysFailed = true;
            return result;
        }

        /// <summary>
        /// A plain file cannot be repaired, so CheckAndRepair for a FileItem reduces to Check.
        /// </summary>
        public virtual bool Repair()
        {
            return false;
        }


        public virtual bool CheckAndRepair()
        {
            return Check();
        }

        #endregion

        public string FileName
        {
            get { return mFileName; }
            set { mFileName = value; }
        }



    }

    public class ComItem : FileItem
    {
        #region Declarations
        static System.Diagnostics.BooleanSwitch CheckTrace = new System.Diagnostics.BooleanSwitch("Checking", "COM Checking Trace");
        static readonly ILog Log = LogManager.GetLogger(typeof(ComItem));
        Guid mGuid;
        #endregion


        #region Overrides
        public override bool Check()
        {
            bool result = false;
            try
            {
                Log.Debug(string.Format("Checking file {0}, uuid  - {1}", FileName, mGuid));
                // GetTypeFromCLSID returns a type even for an unregistered CLSID. The failure only
                // appears when CreateInstance throws, and the empty catch turns that into false.
                // The instance is released at once, since it only proves the class can be created.
                Type comType = Type.GetTypeFromCLSID(mGuid);
                object com = Activator.CreateInstance(comType);

                ManagedOffice.COMWrapper.Release(com);
                result = base.Check();
            }
            catch
            {

            }
            finally
            {
                Log.Debug(result ? "OK" : "FAILED");
            }
            return result;
        }

        public override bool Repair()
        {
            Log.Debug(string.Format("Fixing file {0}, uuid - {1}", FileName, mGuid));
            // This resolves FileName to the full path that regsvr32 needs. If the file cannot be
            // found, no registration is attempted.
            if (!base.Check())
            {
                Log.Debug("FAILED - File Error");
                return false;
            }

            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.FileName = "regsvr32.exe";
            // /s suppresses regsvr32 dialogs, and the path is quoted in case it contains spaces.
            // The exit code is not read; success is judged by the Check below, which must now be
            // able to create the class.
            process.StartInfo.Arguments = "/s \"" + FileName + "\"";
            process.Start();
            process.WaitForExit();
            process.Dispose();

            Log.Debug("OK");

            return Check();
        }

        public override bool CheckAndRepair()
        {
            if(Check())
                return true;

            return Repair();
        }


        public Guid ItemGuid
        {
            get { return mGuid; }
            set { mGuid = value; }
        }
        #endregion

    }

    public class ItemContainer : IDisposable
    {
        List<ICheckableItem> mItems = new List<ICheckableItem>();

        #region Items management
        public void Add(ICheckableItem item)
        {
            mItems.Add(item);
        }

        public void AddFile(string fName)
        {
            FileItem fi = new FileItem();
            fi.FileName = fName;
            Add(fi);
        }


        public void AddCom(string fName, string guid)
        {
            ComItem ci = new ComItem();
            ci.FileName = fName;
            ci.ItemGuid = new Guid(guid);
            Add(ci);

        }


        #endregion

        #region Operating
        /// <summary>
        /// Returns false at the first failing item, and the items after it are not checked.
        /// </summary>
        public bool Check()
        {
            bool check = true;
            foreach (ICheckableItem item in mItems)
            {
                if (!item.Check())
                {
                    check = false;
                    break;
                }
            }

            return check;
        }


        /// <summary>
        /// Items after the first one that cannot be repaired are neither checked nor repaired.
        /// </summary>
        public bool CheckAndRepair()
        {
            bool check = true;
            foreach (ICheckableItem item in mItems)
            {
                if (!item.CheckAndRepair())
                {
                    check = false;
                    break;
                }
            }
            return check;
        }



        #endregion

        #region IDisposable Members

        public void Clear()
        {
            mItems.Clear();
        }


        /// <summary>
        /// Disposing only empties the list.
        /// </summary>
        public void Dispose()
        {
            Clear();
        }


        #endregion
    }
}
