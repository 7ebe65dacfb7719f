using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Devices;
using RallaTro.Desktop.classes;

namespace RallaTro.Desktop.CustomForms
{
    /// <summary>
    /// Remote management of a CA62SE panel: arm in each mode, disarm, bypass a zone and show the
    /// zones' states, over the link chosen in the communication dialog.
    /// </summary>
    public class fCA62SEArmDisarm : TTCustomForm
    {
        /// <summary>
        /// The CA62SE command codes of this window, all in this one table. The panel answers a
        /// command with its code + 0x40, as it does for the log commands (0x83 -> 0xC3).
        /// General: one state byte per zone; Details: the zone number, then its state byte.
        /// </summary>
        static readonly Dictionary<CommandType, byte> Opcodes = new Dictionary<CommandType, byte>
        {
            { CommandType.Disarm, 0x90 },
            { CommandType.Inst, 0x91 },
            { CommandType.Stay, 0x92 },
            { CommandType.Full, 0x93 },
            { CommandType.Bypass, 0x94 },
            { CommandType.General, 0x95 },
            { CommandType.Details, 0x96 },
        };
        // Bits of a zone state byte.
        const byte OPEN = 0x01, TAMPER = 0x02, MEMORY = 0x04, BYPASS = 0x08, ALARM = 0x10;

        private CA62SEDevice device;
        private ListView lvZones;
        private NumericUpDown nuZone;
        private Label lResult;
        private FlowLayoutPanel pCommands;

        public fCA62SEArmDisarm()
        {
            lvZones = new ListView();
            lvZones.View = View.Details;
            lvZones.FullRowSelect = true;
            lvZones.Dock = DockStyle.Fill;
            foreach (string column in new string[] { "ZONE", "OPEN", "TAMPER", "MEMORY", "BYPASS", "ALARM" })
                lvZones.Columns.Add(Translations.Translate(column), 70);
            pCommands = new FlowLayoutPanel();
            pCommands.FlowDirection = FlowDirection.TopDown;
            pCommands.Dock = DockStyle.Right;
            pCommands.Width = 150;
            AddButton("CONNECTION", bConnection_Click);
            AddCommandButton("DISARM", CommandType.Disarm);
            AddCommandButton("ARMINST", CommandType.Inst);
            AddCommandButton("ARMSTAY", CommandType.Stay);
            AddCommandButton("ARMFULL", CommandType.Full);
            AddCommandButton("GENERALSTATE", CommandType.General);
            nuZone = new NumericUpDown();
            nuZone.Minimum = 1;
            nuZone.Maximum = 255;
            pCommands.Controls.Add(new Label { Text = Translations.Translate("ZONE"), AutoSize = true });
            pCommands.Controls.Add(nuZone);
            AddCommandButton("BYPASS", CommandType.Bypass);
            AddCommandButton("ZONEDETAILS", CommandType.Details);
            AddButton("HELP", bHelp_Click);
            lResult = new Label();
            lResult.Dock = DockStyle.Bottom;
            lResult.Height = 24;
            Controls.Add(lvZones);
            Controls.Add(pCommands);
            Controls.Add(lResult);
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(600, 400);
            Text = Translations.Translate("REMOTEMANAGEMENT");
            FormClosed += new FormClosedEventHandler(fCA62SEArmDisarm_FormClosed);
        }

        void AddButton(string key, EventHandler click)
        {
            Button b = new Button();
            b.Text = Translations.Translate(key);
            b.Width = 140;
            b.Click += click;
            pCommands.Controls.Add(b);
        }

        void AddCommandButton(string key, CommandType type)
        {
            AddButton(key, delegate { Execute(type); });
        }

        /// <summary>
        /// The bytes handed to the driver: the command code, then the zone for Bypass and
        /// Details, else 0.
        /// </summary>
        internal static byte[] CommandBytes(CommandType type, byte zone)
        {
            CommandParams p = new CommandParams(Opcodes[type], type == CommandType.Bypass || type == CommandType.Details ? zone : (byte)0);
            return new byte[] { p.Id, p.AddParam };
        }

        /// <summary>
        /// The data of a reply (after AA 55 LEN OP, before CRC and AA 03) as the panel sent it
        /// for a command, or null when the reply is not the answer to that command.
        /// </summary>
        internal static HardwareCommunicationData ReadReply(CommandType type, byte[] reply)
        {
            if (reply == null || reply.Length < 9 || reply[3] != Opcodes[type] + 0x40) return null;
            HardwareCommunicationData data = new HardwareCommunicationData();
            data.Type = type;
            data.Data = new byte[reply.Length - 8];
            Array.Copy(reply, 4, data.Data, 0, data.Data.Length);
            return data;
        }

        /// <summary>
        /// Zone states by zone number: General carries one state byte per zone from zone 1,
        /// Details a zone number and its state byte.
        /// </summary>
        internal static SortedDictionary<int, ZoneStates> ReadZoneStates(HardwareCommunicationData data)
        {
            SortedDictionary<int, ZoneStates> zones = new SortedDictionary<int, ZoneStates>();
            if (data.Type == CommandType.General)
                for (int i = 0; i < data.Data.Length; i++)
                    zones[i + 1] = ZoneState(data.Data[i]);
            else if (data.Type == CommandType.Details && data.Data.Length >= 2)
                zones[data.Data[0]] = ZoneState(data.Data[1]);
            return zones;
        }

        static ZoneStates ZoneState(byte flags)
        {
            ZoneStates state = new ZoneStates();
            state.IsOpen = (flags & OPEN) != 0;
            state.IsTamper = (flags & TAMPER) != 0;
            state.IsMemory = (flags & MEMORY) != 0;
            state.IsBypass = (flags & BYPASS) != 0;
            state.IsAlarm = (flags & ALARM) != 0;
            return state;
        }

        private void Execute(CommandType type)
        {
            if (!Connect()) return;
            byte[] reply;
            try { reply = device.SendCommand(CommandBytes(type, (byte)nuZone.Value)); }
            catch (Exception) { reply = null; }
            HardwareCommunicationData data = ReadReply(type, reply);
            if (data == null)
            {
                lResult.Text = Translations.Translate("COMMANDFAILED");
                MessageBox.Show(Translations.Translate("COMMANDFAILED"));
                return;
            }
            lResult.Text = Translations.Translate("COMMANDDONE") + " " + TTObjectFactory.ByteArray2Hex(data.Data).ToUpper();
            foreach (KeyValuePair<int, ZoneStates> zone in ReadZoneStates(data))
                ShowZone(zone.Key, zone.Value);
        }

        private void ShowZone(int number, ZoneStates state)
        {
            ListViewItem item = null;
            foreach (ListViewItem i in lvZones.Items)
                if ((int)i.Tag == number) item = i;
            if (item == null)
            {
                item = lvZones.Items.Add(number.ToString());
                item.Tag = number;
                for (int i = 0; i < 5; i++) item.SubItems.Add("");
            }
            bool[] flags = { state.IsOpen, state.IsTamper, state.IsMemory, state.IsBypass, state.IsAlarm };
            for (int i = 0; i < flags.Length; i++)
                item.SubItems[i + 1].Text = flags[i] ? "X" : "";
        }

        /// <summary>
        /// Connects the driver on the link of CommSettings once; asks for the link first when
        /// there is none. Shows the error when the link cannot open.
        /// </summary>
        private bool Connect()
        {
            if (device != null && device.IsConnected) return true;
            if (CommSettings == null && !ChooseConnection()) return false;
            XmlDocument settings = new XmlDocument();
            settings.LoadXml(CommSettings);
            device = new CA62SEDevice();
            device.CommunicationType = (TTCommunicationType)Enum.Parse(typeof(TTCommunicationType), settings.LastChild.Attributes["TYPE"].Value);
            bool connected;
            try { connected = device.Connect(settings) == Medias.CommunicationStatus.OK; }
            catch (Exception) { connected = false; }
            if (!connected)
            {
                device = null;
                MessageBox.Show(Translations.Translate("CANNOTCONNECT"));
            }
            return connected;
        }

        private void Disconnect()
        {
            try { if (device != null) device.Disconnect(); }
            catch (Exception) { }
            device = null;
        }

        private bool ChooseConnection()
        {
            fCommunicate fc = new fCommunicate();
            fc.InterfaceOnly = true;
            fc.BasePath = BasePath;
            fc.Text = Translations.Translate("COMMUNICATION");
            if (CommSettings != null)
                fc.SetConnectionProperties(CommSettings);
            if (fc.ShowDialog() != DialogResult.OK) return false;
            CommSettings = fc.GetConnectionProperties().InnerXml;
            Disconnect();
            return true;
        }

        private void bConnection_Click(object sender, EventArgs e)
        {
            ChooseConnection();
        }

        private void bHelp_Click(object sender, EventArgs e)
        {
            TTObjectFactory.ShowHelp("remote.html", HelpFile, BasePath);
        }

        private void fCA62SEArmDisarm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Disconnect();
        }
    }
}
