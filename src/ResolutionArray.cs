/*
 * Keeps the list of named output resolutions in resolutions.xml under the local application data
 * folder. The constructor deserializes that file when it exists. Otherwise it builds 17 built-in
 * entries and writes them out, so later runs load the file, including any edits made to it.
 * ResolutionList and Resolution are XML-serializable classes with public properties and
 * parameterless constructors, which XmlSerializer needs in order to rebuild them.
 */
using System;
using System.IO;
using System.ComponentModel;

using System.Xml.Serialization;


namespace MelveRo.OctaneRender.RhinoPlugin
{
    public class ResolutionArray
    {
        private const System.Environment.SpecialFolder resolutionPath = System.Environment.SpecialFolder.LocalApplicationData;
        private const string resolutionFolder = @"\OctaneRender for Rhinoceros";
        private const string resolutionFilename = @"\resolutions.xml";


        /// <summary>
        /// The array is serialized through the public Resolutions property and stays null until
        /// CreateDefaultList runs or a file is loaded.
        /// </summary>
        [Serializable]
        public class ResolutionList
        {
            Resolution[] resolutions;

            public ResolutionList()
            { }

            public void CreateDefaultList()
            {
                // Index 0 uses -1 for both sizes instead of pixel counts, under the description
                // "Rhino Viewport"; the other entries are fixed sizes whose description states the
                // size.
                resolutions = new Resolution[17];

                // set default values

                resolutions[0] = new Resolution("Rhino Viewport", -1, -1);
                resolutions[1] = new Resolution("320 x 240", 320, 240);
                resolutions[2] = new Resolution("640 x 480", 640, 480);
                resolutions[3] = new Resolution("800 x 600", 800, 600);
                resolutions[4] = new Resolution("1024 x 768", 1024, 768);
                resolutions[5] = new Resolution("768 x 576 (PAL)", 768, 576);
                resolutions[6] = new Resolution("1024x576 (PAL WS)", 1024, 576);
                resolutions[7] = new Resolution("720x540 (NTSC 601)", 720, 540);
                resolutions[8] = new Resolution("864x486 (NTSC 601 WS)", 864, 486);
                resolutions[9] = new Resolution("720x534 (NTSC DV/DVD)", 720, 534);
                resolutions[10] = new Resolution("864x480 (NTSC DV/DVD WS)", 864, 480);
                resolutions[11] = new Resolution("1280x720 (720p)", 1280, 720);
                resolutions[12] = new Resolution("1920x1080 (1080p)", 1920, 1080);
                resolutions[13] = new Resolution("1754x1240 (A4 150dpi)", 1754, 1240);
                resolutions[14] = new Resolution("3508x2480 (A4 300dpi)", 3508, 2480);
                resolutions[15] = new Resolution("2480x1754 (A3 150 dpi)", 2480, 1754);
                resolutions[16] = new Resolution("4961x3508 (A3 300dpi)", 4961, 3508);


            }

            public Resolution[] Resolutions
            {
                get { return this.resolutions; }
                set { resolutions = value; }
            }
        }


        [Serializable]
        public class Resolution
        {
            public Int32 Width
            {
                get { return width; }
                set { width = value; }
            }

            public Int32 Height
            {
                get { return height; }
                set { height = value; }
            }

            public string Description
            {
                get { return description; }
                set { description = value; }
            }
            /// <summary>
            /// The defaults of 640 by 640 and "Unknown" remain for any value the XML file leaves
            /// out.
            /// </summary>
            Int32 width = 640, height = 640;
            string description = "Unknown";
            public Resolution()
            { }

            public Resolution(string name, Int32 x, Int32 y)
            {
                Width = x;
                Height = y;
                Description = name;
            }
        }

        /// <summary>
        /// Filled by the constructor, either from the file or from the defaults.
        /// </summary>
        public ResolutionList m_ResolutionList;

        public ResolutionArray()
        {
            // The file path is the local application data folder followed by the folder and file
            // name constants.
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            path += resolutionFolder;
            string baseFilename = path + resolutionFilename;

            m_ResolutionList = new ResolutionList();
            if (File.Exists(baseFilename))
            {
                try
                {
                    //convert the xml settings file into a class that contains all the settings

                    XmlSerializer serializer = new XmlSerializer(m_ResolutionList.GetType());
                    // The whole file is read into memory and closed before it is deserialized,
                    // so malformed XML does not keep the file open. Any failure is shown in a
                    // message box and leaves the empty list in place.
                    FileStream fs = new FileStream(baseFilename, FileMode.Open);

                    byte[] data;
                    data = new byte[fs.Length];
                    fs.Read(data, 0, (int)fs.Length);
                    fs.Close();
                    MemoryStream ms = new MemoryStream(data);

                    m_ResolutionList = (ResolutionList)serializer.Deserialize(ms);
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show("Exception loading ResolutionArray : " + e.ToString());
                }
            }
            else
            {
                m_ResolutionList.CreateDefaultList();

                // save our resolutions.xml file to disk

                string path2 = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                path2 += resolutionFolder;
                string baseFilename2 = path2 + resolutionFilename;

                // FileMode.Create overwrites any existing file, and the freshly built defaults are
                // written immediately.
                Stream writer = File.Open(baseFilename2, FileMode.Create);

                XmlSerializer serializer = new XmlSerializer(m_ResolutionList.GetType());
                serializer.Serialize(writer, m_ResolutionList);
                writer.Close();

            }
        }
    }

}
