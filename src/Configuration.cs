/*
 * Holds process-wide settings as one shared object that is created the first time Instance is read
 * and reused after that. The properties are plain settable values, and nothing here loads, checks
 * or defaults them. Callers must assign them before other code reads them.
 */
using Newtonsoft.Json;
using NLog;

namespace MaxServer
{
    class Configuration
    {
        #region Singleton

        private static Configuration instance = null;

        internal static Configuration Instance
        {
            get
            {
                // The first read creates the object, and every later read returns that same one.
                if (instance == null)
                {
                    instance = new Configuration();
                }
                return instance;
            }
        }

        /// <summary>
        /// Being private, this constructor leaves Instance as the only way to get an object.
        /// </summary>
        private Configuration()
        {

        }
        #endregion

        internal string RARPath { get; set; }

        internal string MaxProcessorPath { get; set; }

        internal string Picture360GenPath { get; set; }

        internal string Picture360GenRad { get; set; }

        internal string Picture360GenWidth { get; set; }

        internal string Picture360GenHeight { get; set; }

        internal int TaskTimeout { get; set; }

        internal string SavePath { get; set; }

        internal string XRefPath { get; set; }

        internal string ExportPath { get; set; }

        internal string ExportRederImagePath { get; set; }

        internal int MaxInstancePort { get; set; }

        internal float MinMemorySize { get; set; }

        internal float MinMemoryPercent { get; set; }

        internal ulong MaxFaceNumber { get; set; }

        internal string FilePath { get; set; }
    }
    
}
