/*
 * Keeps the plug-in's settings in an XML file under the current user's local application data
 * folder. Constructing a Configuration starts from a ConfigurationData holding built-in defaults,
 * replaces it with the file's contents when the file deserializes, asks the user what to do when
 * it doesn't, and then normally writes the file back through SaveSettings. ConfigurationData is
 * the shape XmlSerializer reads and writes: public read-write properties over private fields whose
 * initializers act as defaults. The password takes a separate route and is stored encrypted for
 * the current Windows user through a second property that carries its XML element name.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace MelveRo.OctaneRender.RhinoPlugin
{
    public class Configuration
    {
        const Environment.SpecialFolder configurationPath = Environment.SpecialFolder.LocalApplicationData;
        const string configurationFolder = @"\OctaneRender for Rhinoceros";
        const string configurationFilename = @"\config.xml";
        
        /// <summary>
        /// Holds the defaults created below unless the file loads. SaveSettings serializes whatever
        /// this field holds at the moment it is called.
        /// </summary>
        public ConfigurationData m_ConfigurationData;

        /// <summary>
        /// Loads settings from the config file into m_ConfigurationData, falling back to defaults,
        /// then rewrites the file unless the user kept a file that failed to load. Elements for
        /// newly added properties therefore appear in the file after the first run.
        /// </summary>
        public Configuration()
        {
            // Find configuration file. If it does not exist, create it.
            string configurationPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string configurationFullPath;
            configurationPath += configurationFolder;
            // The folder is created here because SaveSettings doesn't create it, and
            // FileMode.Create there would fail on a first run without it.
            if (!Directory.Exists(configurationPath))
            {
                Directory.CreateDirectory(configurationPath);
            }
            configurationFullPath = configurationPath + configurationFilename;

            m_ConfigurationData = new ConfigurationData();
            // Set only when the user answers No after a failed load. It stops the closing save, so
            // the unreadable file stays as it was.
            bool keepFile = false;
            if (File.Exists(configurationFullPath))
            {
                try
                {
                    // The serializer is built from the runtime type of the default instance, so
                    // the file's root element must match ConfigurationData.
                    XmlSerializer deserializer = new XmlSerializer(m_ConfigurationData.GetType());
                    FileStream configFH = new FileStream(configurationFullPath, FileMode.Open);
                    try
                    {
                        // The whole file is read into a buffer and parsed from a MemoryStream
                        // rather than from the file stream.
                        Byte[] Bf = new Byte[configFH.Length];
                        configFH.Read(Bf, 0, (int)configFH.Length);
                        MemoryStream BfStream = new MemoryStream(Bf);
                        m_ConfigurationData = (ConfigurationData)deserializer.Deserialize(BfStream);
                        configFH.Close();
                    }
                    catch (Exception)
                    {
                        // The handle is closed before the prompt so that File.Delete can remove
                        // the file. The stream was opened without delete sharing, so deleting it
                        // while open would fail.
                        configFH.Close();
                        if (MessageBox.Show("Error loading OctaneRender for Rhino configuration.  Recreate configuration file with default settings?",
                                            "Error", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            // After the delete, keepFile stays false, so the closing SaveSettings
                            // writes a new file holding the defaults.
                            File.Delete(configurationFullPath);
                        }
                        else
                        {
                            keepFile = true;
                        }
                        // Defaults replace any partly read data whether the user answers Yes or
                        // No; with No they are not saved over the file.
                        m_ConfigurationData = new ConfigurationData();           
                    }
                }
                catch (Exception e)
                {
                    // Failures opening the stream or building the serializer land here, as do
                    // exceptions thrown by the inner handler itself. The defaults set before the
                    // load remain, and unless keepFile was already set, the save that follows
                    // overwrites the file.
                    MessageBox.Show("Exception loading OctaneRender for Rhino configuration : " + e.ToString());
                }

            }

            //
            // Make sure the configuration data descriptor is up to date by saving, unless the
            // user chose to keep a file that failed to load.
            //
            if (!keepFile)
                SaveSettings();
        }

        /// <summary>
        /// Writes m_ConfigurationData to the config file, truncating it or creating it through
        /// FileMode.Create. It rebuilds the path from the same constants as the constructor and
        /// relies on the folder already existing. Exceptions from opening or writing aren't caught
        /// here, so they reach the caller, the constructor included.
        /// </summary>
        public void SaveSettings()
        {
            string configurationPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string configurationFullPath;
            configurationPath += configurationFolder;
            configurationFullPath = configurationPath + configurationFilename;

            //
            // Write XML file with current settings.
            //
            Stream Fh = File.Open(configurationFullPath, FileMode.Create);
            // Serializing reads each public property through its getter, so the position getters'
            // clamping and the password encryption happen on the way out. The [XmlIgnore]
            // plain-text password is not written.
            XmlSerializer serializer = new XmlSerializer(m_ConfigurationData.GetType());
            serializer.Serialize(Fh, m_ConfigurationData);
            Fh.Close();
        }
        
    }

    /// <summary>
    /// XmlSerializer creates instances through the implicit parameterless constructor, so every
    /// field initializer runs first. Any element absent from the file keeps that default, which
    /// lets older files load after properties are added.
    /// </summary>
    [Serializable()]
    public class ConfigurationData
    {
        private int fileSaveFormat = 0;
        private int refreshRate = 200;
        private string octaneLiveUserId = "";
        private string octaneLivePassword = "";
        private bool progressiveSaveEnabled = false;
        /// <summary>
        /// Folder defaults are evaluated per instance from the environment of the user running the
        /// plug-in. A file without these elements therefore picks up that user's Documents folder.
        /// </summary>
        private string progressiveSaveOutputFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private int progressiveSaveInterval = 1000;
        private int transparencyTransmittance = 30;
        private int emissionAttenuation = 50;
        private bool refreshOnViewChange = false;
        private bool resolutionLocked = true;
        private bool displayDiagnostics = false;
        private double triangulationLOD = 0.001;
        private int glossyDiffuseThreshold = 5;
        private int specularThreshold = 40;
        private string animationOutputFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private string animationFilePrefix = "image";
        private double defaultSpecular = 0.1;
        private double defaultRoughness = 0.3;
        private int viewportX = 100;
        private int viewportY = 100;
        private int viewportWidth = 640;
        private int viewportHeight = 480;
        private int setupX = 500;
        private int setupY = 100;
        private int renderPriority = 0;
        private bool loadLinkedFiles = true;
        private int defaultLightSourcePower = 40000;
        private bool fbxLoad = false;
        private double liveDbTextureScaling = 0.01;
        private int viewportNavigationKeys = 0;
        private string backgroundImageFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private bool displayNodeIcons = true;
        private int emissionThreshold = 30;
        private bool reconvertMaterialsAutomatically = false;
        private bool lockAspectRatio = false;
        private bool lockView = false;
        private bool useExistingRendertarget = false;
        private bool setRhinoResolutionFromOctane = false;
        /// <summary>
        /// The default of 10,000,000 fits in an int. The long type lets the setting go above int's
        /// 2,147,483,647.
        /// </summary>
        private long maximumPolygons = 10000000;
        private bool warnIfTexturemapsNotFound = true;
        private string missingTexturemapsSearchFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        private bool scaleSlidersLocked = false;
        /// <summary>
        /// Built from the same local application data path and folder name that Configuration uses
        /// for config.xml. LiveDB textures therefore default to a LiveDB subfolder beside the
        /// config file.
        /// </summary>
        private string liveDbTexturemapFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)+@"\OctaneRender for Rhinoceros\LiveDB";
        private int liveUpdate = 0;
        private int colorChooserX = 100;
        private int colorChooserY = 100;
        private bool appendOctaneToMaterialName = true;

        public int FileSaveFormat
        {
            get { return fileSaveFormat; }
            set {  fileSaveFormat = value; }
        }

        public int RefreshRate
        {
            get { return refreshRate; }
            set  { refreshRate = value; }
        }

        public string OctaneLiveUserId
        {
            get { return octaneLiveUserId; }
            set { octaneLiveUserId = value; }
        }

        /// <summary>
        /// Plain text in memory only: the XML file holds OctaneLivePasswordProtected under this
        /// element's name.
        /// </summary>
        [XmlIgnore]
        public string OctaneLivePassword
        {
            get { return octaneLivePassword; }
            set { octaneLivePassword = value; }
        }

        /// <summary>
        /// The password as the XML file holds it: encrypted for the current user and Base64
        /// encoded. A file written before it was encrypted holds plain text, which is read as it
        /// is and encrypted at the next save.
        /// </summary>
        [XmlElement("OctaneLivePassword")]
        public string OctaneLivePasswordProtected
        {
            get
            {
                // An empty password is written as an empty element instead of encrypting zero
                // bytes. The setter maps empty back to empty, so a blank password round-trips as
                // blank.
                if (octaneLivePassword.Length == 0)
                    return "";
                // Protect uses DPAPI with no extra entropy and CurrentUser scope, so only the same
                // Windows account can decrypt the value. The output is salted on each call, so the
                // element's text changes at every save even when the password doesn't.
                return Convert.ToBase64String(ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(octaneLivePassword), null, DataProtectionScope.CurrentUser));
            }
            set
            {
                try
                {
                    // Reverses the getter in three steps: Base64 decode, DPAPI unprotect for the
                    // current user, then UTF-8 decode.
                    octaneLivePassword = value.Length == 0 ? "" : System.Text.Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser));
                }
                catch (Exception e) when (e is FormatException || e is CryptographicException)
                {
                    // Text that isn't Base64 (FormatException) or won't decrypt for this user
                    // (CryptographicException) is kept verbatim as the password. For example,
                    // "secret" has six characters, fails Base64 decoding and is kept. "abcd"
                    // decodes as Base64, but Unprotect rejects it, so it is kept too. A file
                    // copied from another account loads its Base64 text itself as the password.
                    octaneLivePassword = value;
                }
            }
        }
        public bool ProgressiveSaveEnabled
        {
            get { return progressiveSaveEnabled; }
            set { progressiveSaveEnabled = value; }
        }

        public string ProgressiveSaveOutputFolder
        {
            get { return progressiveSaveOutputFolder; }
            set { progressiveSaveOutputFolder = value; }
        }

        public int ProgressiveSaveInterval
        {
            get { return progressiveSaveInterval; }
            set { progressiveSaveInterval = value; }
        }

        public int TransparencyTransmittance
        {
            get { return transparencyTransmittance; }
            set { transparencyTransmittance = value; }
        }

        public int EmissionAttenuation
        {
            get { return emissionAttenuation; }
            set { emissionAttenuation = value; }
        }

        public bool RefreshOnViewChange
        {
            get { return refreshOnViewChange; }
            set { refreshOnViewChange = value; }
        }

        public bool ResolutionLocked
        {
            get { return resolutionLocked; }
            set { resolutionLocked = value; }
        }

        public bool DisplayDiagnostics
        {
            get { return displayDiagnostics; }
            set { displayDiagnostics = value; }
        }

        public double TriangulationLOD
        {
            get { return triangulationLOD; }
            set { triangulationLOD = value; }
        }

        public int GlossyDiffuseThreshold
        {
            get { return glossyDiffuseThreshold; }
            set { glossyDiffuseThreshold = value; }
        }

        public int SpecularThreshold
        {
            get { return specularThreshold; }
            set { specularThreshold = value; }
        }

        public string AnimationOutputFolder
        {
            get { return animationOutputFolder; }
            set { animationOutputFolder = value; }
        }

        public string AnimationFilePrefix
        {
            get { return animationFilePrefix; }
            set { animationFilePrefix = value; }
        }

        public double DefaultSpecular
        {
            get { return defaultSpecular; }
            set { defaultSpecular = value; }
        }

        public double DefaultRoughness
        {
            get { return defaultRoughness; }
            set { defaultRoughness = value; }
        }

        public int ViewportX
        {
            // A negative stored value reads back as 0. The getter writes the clamp into the field,
            // so a saved -8 returns 0 and the next save stores 0. The setter accepts negatives
            // unchanged.
            get { if (viewportX < 0) viewportX = 0;
                return viewportX; }
            set {  viewportX = value; }
        }

        public int ViewportY
        {
            get
            {
                // Same clamp as ViewportX, applied when read rather than when set.
                if (viewportY < 0) viewportY = 0;
                return viewportY;
            }
            set
            {
                viewportY = value;
            }
        }

        public int ViewportWidth
        {
            get { return viewportWidth; }
            set { viewportWidth = value; }
        }

        public int ViewportHeight
        {
            get { return viewportHeight; }
            set { viewportHeight = value; }
        }

        public int SetupX
        {
            // SetupX and SetupY have no clamp and return negative values as stored, unlike the
            // viewport and color chooser positions.
            get { return setupX; }
            set { setupX = value; }
        }

        public int SetupY
        {
            get { return setupY; }
            set { setupY = value; }
        }

        public int RenderPriority
        {
            get { return renderPriority; }
            set { renderPriority = value; }
        }

        public bool LoadLinkedFiles
        {
            get { return loadLinkedFiles; }
            set { loadLinkedFiles = value; }
        }

        public int DefaultLightSourcePower
        {
            get { return defaultLightSourcePower; }
            set { defaultLightSourcePower = value; }
        }

        public bool FbxLoad
        {
            get { return false; }
            set { fbxLoad = value; }
        }

        public double LiveDbTextureScaling
        {
            get { return liveDbTextureScaling;}
            set { liveDbTextureScaling = value; }
        }

        public int ViewportNavigationKeys
        {
            get { return viewportNavigationKeys; }
            set { viewportNavigationKeys = value; }
        }

        public string BackgroundImageFolder
        {
            get { return backgroundImageFolder; }
            set { backgroundImageFolder = value; }
        }

        public bool DisplayNodeIcons
        {
            get { return displayNodeIcons; }
            set { displayNodeIcons = value; }
        }

        public int EmissionThreshold
        {
            get { return emissionThreshold; }
            set { emissionThreshold = value; }
        }

        public bool ReconvertMaterialsAutomatically
        {
            get { return reconvertMaterialsAutomatically; }
            set { reconvertMaterialsAutomatically = value; }
        }

        public bool LockAspectRatio
        {
            get { return lockAspectRatio; }
            set { lockAspectRatio = value; }
        }

        public bool LockView
        {
            get { return lockView; }
            set { lockView = value; }
        }

        public bool UseExistingRendertarget
        {
            get { return useExistingRendertarget; }
            set { useExistingRendertarget = value; }
        }

        public bool SetRhinoResolutionFromOctane
        {
            get { return setRhinoResolutionFromOctane; }
            set { setRhinoResolutionFromOctane = value; }
        }

        public long MaximumPolygons
        {
            get { return maximumPolygons; }
            set { maximumPolygons = value; }
        }

        public bool WarnIfTexturemapsNotFound
        {
            get { return warnIfTexturemapsNotFound; }
            set { warnIfTexturemapsNotFound = value; }
        }

        public string MissingTexturemapsSearchFolder
        {
            get { return missingTexturemapsSearchFolder; }
            set { missingTexturemapsSearchFolder = value; }
        }

        public bool ScaleSlidersLocked
        {
            get { return scaleSlidersLocked; }
            set { scaleSlidersLocked = value; }
        }

        public string LiveDbTexturemapFolder
        {
            get { return liveDbTexturemapFolder; }
            set { liveDbTexturemapFolder = value; }
        }

        public int LiveUpdate
        {
            get { return liveUpdate; }
            set { liveUpdate = value; }
        }

        public int ColorChooserX
        {
            get
            {
                // Same read-time clamp as ViewportX. A stored -20 is returned as 0 and kept as 0
                // in the field from then on.
                if (colorChooserX < 0) colorChooserX = 0;
                return colorChooserX;
            }
            set
            {
                colorChooserX = value;
            }
        }

        public int ColorChooserY
        {
            get
            {
                // Clamped like ColorChooserX, so both color chooser coordinates are saved as 0 or
                // more once they have been read.
                if (colorChooserY < 0) colorChooserY = 0;
                return colorChooserY;
            }
            set
            {
                colorChooserY = value;
            }
        }

        public bool AppendOctaneToMaterialName
        {
            get { return appendOctaneToMaterialName; }
            set { appendOctaneToMaterialName = value; }
        }
    }

}
