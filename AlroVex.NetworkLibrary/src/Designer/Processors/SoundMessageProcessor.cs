/*
 * Plays a sound when a monitored item reports Alive or any other message kind, which is handled as
 * Dead. Each kind has its own scheme: ExternalFile plays a configured file path, and every other
 * value plays a .wav embedded in this class's assembly. The edit dialog works on this instance.
 * SaveToFile and LoadFromFile keep the schemes and file names as attributes of one
 * MessageProcessor element, alongside the base class's data.
 */
using System;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Media;
using AlroVex.NetworkLibrary.Designer.Common;

namespace AlroVex.NetworkLibrary.Designer.Processors
{
    public class SoundMessageProcessor : MessageProcessor
    {
        public enum AudioScheme
        {
            ExternalFile = 0,
            BuiltInScheme1 = 1,
            BuiltInScheme2 = 2
        }

        public SoundMessageProcessor()
        {
            AliveFilename = "";
            DeadFilename = "";
            AliveAudioScheme = AudioScheme.BuiltInScheme1;
            DeadAudioScheme = AudioScheme.BuiltInScheme1;
        }

        public string AliveFilename
        {
            get;
            set;
        }

        public string DeadFilename
        {
            get;
            set;
        }

        public AudioScheme AliveAudioScheme
        {
            get;
            set;
        }

        public AudioScheme DeadAudioScheme
        {
            get;
            set;
        }

        /// <summary>
        /// Builds an embedded resource name such as "AlroVex.NetworkLibrary.Resources.Dead2.wav"
        /// from the event kind and the chosen built-in scheme.
        /// </summary>
        private Stream GetBuiltInSchemeStream(MessageKind messageKind)
        {
            // The assembly is found by this class's full name; if that string stops matching,
            // Type.GetType returns null and GetAssembly throws.
            Assembly assembly = Assembly.GetAssembly(Type.GetType("AlroVex.NetworkLibrary.Designer.Processors.SoundMessageProcessor"));
            string resourceFilename = "";
            AudioScheme schemeKind;
            if (messageKind == MessageKind.Alive)
            {
                resourceFilename = "AlroVex.NetworkLibrary.Resources.Alive";
                schemeKind = AliveAudioScheme;
            }
            else
            {
                resourceFilename = "AlroVex.NetworkLibrary.Resources.Dead";
                schemeKind = DeadAudioScheme;
            }
            // ProcessMessage handles ExternalFile itself, so that value never gets here. Any other
            // value, such as an out-of-range number from a loaded file, gets no digit and yields a
            // name ending in "Alive.wav".
            if (schemeKind == AudioScheme.BuiltInScheme1)
                resourceFilename += "1";
            else
				if(schemeKind == AudioScheme.BuiltInScheme2)
                resourceFilename += "2";
            return assembly.GetManifestResourceStream(resourceFilename + ".wav");
        }

        public override bool ProcessMessage(MessageKind messageKind)
        {
            SoundPlayer player = new SoundPlayer();
            AudioScheme schemeKind;
            if (messageKind == MessageKind.Alive)
                schemeKind = AliveAudioScheme;
            else
                schemeKind = DeadAudioScheme;
            // Only ExternalFile uses a file path; every other scheme value, in range or not, falls
            // to the embedded resource.
            switch (schemeKind)
            {
                case AudioScheme.ExternalFile:
                    if (messageKind == MessageKind.Alive)
                        player.SoundLocation = AliveFilename;
                    else
                        player.SoundLocation = DeadFilename;
                    break;
                default:
                    player.Stream = GetBuiltInSchemeStream(messageKind);
                    break;
            }
            // Playback runs on a separate thread, so this returns at once and reports true
            // whenever Play does not throw.
            player.Play();
            return true;
        }

        public override bool ShowEditDialogBox()
        {
            SoundMessageProcessorForm form = new SoundMessageProcessorForm(this);
            // The form edits this instance, and the result is true only when the user closes it
            // with OK.
            if (form.ShowDialog() == DialogResult.OK)
                return true;
            else
                return false;
        }

        public override string GetProcessorKindName()
        {
            return "Play sound";
        }

        public override MessageProcessors GetMessageProcessorKind()
        {
            return MessageProcessors.SoundProcessor;
        }

        public override int GetMessageProcessorKindId()
        {
            return (int)MessageProcessors.SoundProcessor;
        }

        public override void SaveToFile(XmlTextWriter xmlOut)
        {
            // This class's attributes come right after the start tag, then base.SaveToFile adds
            // its part, and the element is closed last.
            xmlOut.WriteStartElement("MessageProcessor");
            xmlOut.WriteAttributeString("AliveAudioScheme", ((int)AliveAudioScheme).ToString());
            xmlOut.WriteAttributeString("DeadAudioScheme", ((int)DeadAudioScheme).ToString());
            xmlOut.WriteAttributeString("AliveFilename", AliveFilename);
            xmlOut.WriteAttributeString("DeadFilename", DeadFilename);
            base.SaveToFile(xmlOut);
            xmlOut.WriteEndElement();
        }

        public override void LoadFromFile(XmlTextReader xmlIn)
        {
            // Any exception ends loading silently: properties read before the failure keep their
            // new values, and the rest keep their old ones.
            try
            {
                // The reader must be on the element that SaveToFile wrote. The scheme fallback
                // passed to StrToIntDef is 0, which is ExternalFile, and a missing file name
                // attribute comes back as null.
                AliveAudioScheme = (AudioScheme)CommonHelper.StrToIntDef(xmlIn.GetAttribute("AliveAudioScheme"), 0);
                DeadAudioScheme = (AudioScheme)CommonHelper.StrToIntDef(xmlIn.GetAttribute("DeadAudioScheme"), 0);
                AliveFilename = xmlIn.GetAttribute("AliveFilename");
                DeadFilename = xmlIn.GetAttribute("DeadFilename");
                base.LoadFromFile(xmlIn);
            }
            catch (Exception)
            {
            }
        }
    }
}
