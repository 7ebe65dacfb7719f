/*
 * Drives an alarm panel over a serial, modem or AJAX serial link: Connect picks the media for
 * CommunicationType, reads the retry count and forwards the media events. Commands are framed as
 * AA 55, a length byte, the command byte, its data, a CRC-CCITT and AA 03, with 0xAA bytes inside
 * the body doubled; replies are unstuffed and checked the same way. InitBases runs after Connect
 * and reads memory blocks with 0x88 into a cache, and later 0x88 calls to SendCommand are answered
 * from that cache, not the panel. CA62SE_LOG uses any device's SendCommand to read the event log
 * into an HTML table, and the static helpers convert between digit strings and digit bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using rs232CRC;
using Medias;

namespace Devices
{
	/// <summary>
	/// Summary description for CA62SE.
	/// </summary>
	public class CA62SEDevice:TTDevice
	{
		#region ---------EVENTS-----------
		/// <summary>
		/// These events share their names with the TTDevice events and hide them; the Media
		/// handlers below raise only these, so a subscriber needs a CA62SEDevice reference to
		/// receive them.
		/// </summary>
		public event EventHandler OnConnected;
		public event EventHandler OnSent;
		public event EventHandler OnDisconnected;
		public event ErrorOccuredEvent OnError;
		#endregion
		private string ModemInit;

		/// <summary>
		/// Cache of memory blocks filled by InitBase; the list index is the block number sent in
		/// 0x88 commands, and each entry is as long as the size it was loaded with.
		/// </summary>
		private List<byte []> bases;
		/// <summary>
		/// Wait passed to media.SendCommand for each frame sent.
		/// </summary>
		public int Timeout;

		public CA62SEDevice()
		{
			ModemInit = "ATE1M1X3V1S10=255L3";
			bases = new List<byte[]>();
			Timeout = 700;
		}
		/// <summary>
		/// An unknown communication type returns COMMONERROR before the XML is touched. The
		/// settings are read from the attributes of the document's last child, and for AJAXRS232 a
		/// DEVICETYPE attribute of 2 is added there before the media sees it.
		/// </summary>
		public override CommunicationStatus Connect(XmlDocument connectionProperties)
		{
			switch(this.CommunicationType)
			{
				case TTCommunicationType.RS232:
					media = new RS232( );
					break;
				case TTCommunicationType.MODEM:
					media = new Modem();
					break;
				case TTCommunicationType.AJAXRS232:
					media = new AJAXRS232();
                    System.Xml.XmlAttribute deviceType = connectionProperties.CreateAttribute("DEVICETYPE");
                    deviceType.Value = "2";
                    connectionProperties.LastChild.Attributes.Append(deviceType);
					break;
				default:
					media = null;
					return CommunicationStatus.COMMONERROR;
			}
			RetryCount = 1;
			if(connectionProperties.LastChild.Attributes["RETRYCOUNT"] != null)
				RetryCount = int.Parse(connectionProperties.LastChild.Attributes["RETRYCOUNT"].Value);
			// Handlers are attached before media.Connect so events raised while connecting are
			// forwarded too.
			media.OnConnected += new EventHandler(MediaConnected);
			media.OnDisconnected += new EventHandler(MediaDisconnected);
			media.OnError +=new Medias.ErrorOccuredEvent(MediaError);
			media.OnSent += new EventHandler(MediaSent);
			CommunicationStatus status = media.Connect(connectionProperties);
			// isConnected records only the result of this call; the forwarded disconnect event
			// does not clear it.
			isConnected = (status == CommunicationStatus.OK);
			return status;
		}
		private void MediaSent(object sender, EventArgs e)
		{
			if(this.OnSent != null)
				this.OnSent(sender,e);
		}

		void MediaError(string operation, Medias.CommunicationStatus status)
		{
			if(OnError != null) 
				OnError(operation, status);
		}
		private void MediaDisconnected(object sender, EventArgs e)
		{
			if(this.OnDisconnected != null)
				this.OnDisconnected(sender,e);
		}
		private void MediaConnected(object sender, EventArgs e)
		{
			if(this.OnConnected != null)
				this.OnConnected(sender,e);
		}
		/// <summary>
		/// Reads the write and read pointers with 0x83 and 0x84, then one entry per 0x85 request.
		/// Each request is tried up to device.RetryCount times and accepted only when reply byte 3
		/// is the command plus 0x40. An exhausted retry returns at once, leaving in result only
		/// what was written so far.
		/// </summary>
		public static void CA62SE_LOG(TTDevice device, StringBuilder result)
		{
			byte [] command = new byte[1];
			command[0] = 0x83;
			byte [] answer = null;
			for(int i = 0; i < device.RetryCount; i++)
			{
				answer = device.SendCommand(command);
				if(answer != null)
				{
					if(answer[3] == 0xC3)
						break;
				}
			}	
			if(answer == null || answer[3] != 0xC3) return;
			byte [] writePtrBytes = new byte[2];
			writePtrBytes[0] = answer[4];
			writePtrBytes[1] = answer[5];
			// BitConverter reads bytes 4 and 5 in host byte order, low byte first on little-endian
			// machines; the same order is used when the pointer goes back out in 0x85.
			short writePtr = BitConverter.ToInt16(writePtrBytes, 0);
			command = new byte[1];
			command[0] = 0x84;
			for(int i = 0; i < device.RetryCount; i++)
			{
				answer = device.SendCommand(command);
				if(answer != null)
				{
					if(answer[3] == 0xC4)
						break;
				}
			}
			if(answer == null || answer[3] != 0xC4) return;
			byte [] readPtrBytes = new byte[2];
			readPtrBytes[0] = answer[4];
			readPtrBytes[1] = answer[5];
			short readPtr = BitConverter.ToInt16(readPtrBytes, 0);

			result.AppendLine("<table width=\"100%\">");
			result.AppendLine("<tr>");			
			result.AppendLine("<td>Action</td>");
			result.AppendLine("<td>Date</td>");
			result.AppendLine("<td>Time</td>");
			result.AppendLine("<td>Zone/User</td>");
			result.AppendLine("<td>Group</td>");
			result.AppendLine("</tr>");
			// Entries are read backwards from the one before the read pointer, wrapping from 0 to
			// writePtr-1, writePtr times in all. For writePtr 5 and readPtr 2 the order is 1, 0,
			// 4, 3, 2; a writePtr of 0 or less gives an empty table.
			readPtr--;
			if(readPtr < 0)
				readPtr = System.Convert.ToInt16(writePtr-1);
			for(int i = writePtr;i > 0; i --)
			{
				command = new byte[3];
				command[0] = 0x85;
				Array.Copy(System.BitConverter.GetBytes(readPtr),0, command, 1, 2);			
				for(int j = 0; j < device.RetryCount; j++)
				{
					answer = device.SendCommand(command);
					if(answer != null)
					{
						if(answer[3] == 0xC5)
							break;
					}
				}
				if(answer == null || answer[3] != 0xC5) return;
				
				String status = "";
				// Byte 4 of the reply is the event code; a code not listed leaves the Action cell
				// empty.
				switch(answer[4])
				{
						case 0x01:
							status = "ALARM_BURGLARY";
							break;
						case 0x81:
							status = "ALARM_BURGLARY_1";
							break;
						case 0x02:
							status = "RECOVERY_BURGLARY";
							break;
						case 0x03:
							status = "ALARM_FIRE";
							break;
						case 0x04:
							status = "RECOVERY_FIRE";
							break;
						case 0x05:
							status = "ALARM_PANIC";
							break;
						case 0x06:
							status = "RECOVERY_PANIC";
							break;
						case 0x07:
							status = "ALARM_TAMPER";
							break;
						case 0x08:
							status = "RECOVERY_TAMPER";
							break;
						case 0x09:
							status = "ALARM_MEDICAL";
							break;
						case 0x0A:
							status = "RECOVERY_MEDICAL";
							break;
						case 0x0B:
							status = "BYPASS_BURGLARY";
							break;
						case 0x0C:
							status = "BYPASS_RECOVERY_BURGLARY";
							break;
						case 0x0D:
							status = "BYPASS_FIRE";
							break;
						case 0x0E:
							status = "BYPASS_RECOVERY_FIRE";
							break;
						case 0x0F:
							status = "BYPASS_PANIC";
							break;
						case 0x10:
							status = "BYPASS_RECOVERY_PANIC";
							break;
						case 0x11:
							status = "BYPASS_TAMPER";
							break;
						case 0x12:
							status = "BYPASS_RECOVERY_TAMPER";
							break;
						case 0x13:
							status = "BYPASS_MEDICAL";
							break;
						case 0x14:
							status = "BYPASS_RECOVERY_MEDICAL";
							break;
						case 0x15:
							status = "DISARM_USER";
							break;
						case 0x16:
							status = "DISARM_REMOTE_USER";
							break;
						case 0x17:
							status = "DISARM_SWITCH";
							break;
						case 0x18:
							status = "ARM_USER";
							break;
						case 0x19:
							status = "ARM_REMOTE_USER";
							break;
						case 0x1A:
							status = "ARM_SWITCH";
							break;
						case 0x1B:
							status = "ARM_QUICK";
							break;
						case 0x1C:
							status = "ENGINEER_ENTER";
							break;
						case 0x1D:
							status = "ENGINEER_EXIT";
							break;
						case 0x1E:
							status = "AMBUSH_USER";
							break;
						case 0x1F:
							status = "PHONE_LINE_CORRUPTION";
							break;
						case 0x20:
							status = "PHONE_LINE_RECOVERY";
							break;
						case 0x21:
							status = "UNSUCCESSFUL_COMMUNICATION";
							break;
						case 0x22:
							status = "PERIODICAL_TEST";
							break;
						case 0x23:
							status = "MANUAL_TEST";
							break;
						case 0x24:
							status = "FUSE_BLOWN";
							break;
						case 0x25:
							status = "FUSE_RECOVERY";
							break;
						case 0x26:
							status = "SYSTEM_RESET";
							break;
						case 0x27:
							status = "AC_LOSS_EVENT";
							break;
						case 0x28:
							status = "AC_RECOVERY_EVENT";
							break;
						case 0x29:
							status = "BATT_LOW_EVENT";
							break;
						case 0x2A:
							status = "BATT_RECOVERY_EVENT";
							break;
						case 0x2B:
							status = "ZONE_OPEN_EVENT";
							break;
						case 0x2C:
							status = "ZONE_CLOSE_EVENT";
							break;
				}
				// Bytes 8 and 9 fill the date as two-digit numbers, bytes 10 and 11 the time, byte
				// 5 the Zone/User cell and byte 7 the Group cell.
				result.AppendLine(String.Format("<tr><td>{0}</td><td>{1:d2}.{2:d2}</td><td>{3:d2}:{4:d2}</td><td> {5}</td><td>{7}</td></tr>",
					status,answer[8],answer[9],answer[10],answer[11],
					answer[5],answer[6],answer[7]));
				readPtr--;
				if(readPtr < 0)
					readPtr = System.Convert.ToInt16(writePtr-1);
			}			
            
			result.AppendLine("</table>");
		}
		/// <summary>
		/// Any exception, including one from media never having been set by Connect, is swallowed.
		/// </summary>
		public override void Disconnect()
		{
			try
			{
				if(media.IsConnected)
					media.Disconnect();
			}
			catch(Exception ex)
			{
			}
		}
		/// <summary>
		/// Block sizes come as decimal numbers separated by '|', for example "70|32"; a non-numeric
		/// entry makes int.Parse throw.
		/// </summary>
		public override void InitBases(string bases)
		{
			string [] strs = bases.Split('|');
			foreach(string str in strs)
			{
				// A block the panel did not give stops the loading, so later blocks keep their index.
				if(!InitBase(int.Parse(str)))
					return;
			}
		}
		/// <summary>
		/// Reads one memory block of the given size in 32-byte pieces and appends it to the cache;
		/// its index is the cache count at call time, so blocks must be read in order. For example
		/// size 70 gives two 32-byte reads, at offsets 0 and 32, and one 6-byte read at 64. Returns
		/// false, adding nothing, when a piece gets no valid reply.
		/// </summary>
		private bool InitBase(int size)
		{
			byte [] command = null;
			byte [] answer = new Byte[size];
			// i counts the full 32-byte pieces and j the rest; a size that is a multiple of 32
			// still sends a final request for 0 bytes.
			int i = size/32;
			int j = size % 32;
			byte [] base1 =null;
			for(int l = 0; l < i ; l++)
			{
				command = new byte[5];
				command[0] = 0x88;
				// Byte 1 is the block number, taken from the cache count, byte 3 the offset and
				// byte 4 the length. Convert.ToByte throws OverflowException once an offset passes
				// 255, which happens for any size from 256 up.
				command[1] = System.Convert.ToByte(bases.Count);
				command[2] = 0 ;
				command[3] =  System.Convert.ToByte(32*l) ;
				command[4] = 32 ;
				base1 = this.SendInnerCommand(command);
				if(base1 == null)
					return false;
				// Reply data starts at index 4, after AA 55, the length byte and the reply command
				// byte.
				Array.Copy(base1, 4, answer, 32*l, 32);
			}					
			command = new byte[5];
			command[0] = 0x88;
			command[1] = System.Convert.ToByte(bases.Count);
			command[2] = 0 ;
			command[3] =  System.Convert.ToByte(32*i) ;
			command[4] = System.Convert.ToByte(j) ;
			base1 = this.SendInnerCommand(command);
			if(base1 == null)
				return false;
			Array.Copy(base1, 4, answer, 32*i, j);
			bases.Add(answer);
			return true;
		}
		private byte [] GetFromBases(byte [] command)
		{
			// A block that InitBases did not load cannot be read, as its size is not known.
			if(command[1] >= bases.Count)
				return null;
			// The last two command bytes are the offset and length within the block, as InitBase
			// sends them. For example {0x88, 1, 0, 32, 6} returns 14 bytes whose bytes 4 to 9 come
			// from block 1 at offsets 32 to 37.
			int l = command[command.Length-1];
			int position = command[command.Length-2];
			byte [] answer = bases[command[1]];
			byte [] result = new Byte[8+l];
			// Only byte 3 and the data are filled, where callers look in a panel reply; header,
			// CRC and end mark stay zero.
			result[3] = 0x82;
			Array.Copy(answer, position, result, 4, l);
			return result;
		}
		/// <summary>
		/// Frames and sends a command straight to the panel, so InitBase's 0x88 reads bypass the
		/// cache, and skips the length fix of SendCommand. Returns the unstuffed frame, or null
		/// after raising OnError.
		/// </summary>
		public byte [] SendInnerCommand(byte [] command)
		{
			int size = 1;
			if(command.Length > 1)
				size = command.Length - 1;
			// The frame is the command length plus 8: AA 55, length, command byte, data (one 0
			// byte when there is none), two CRC bytes, AA 03. For {0x83} that is 9 bytes with
			// length byte 0; for a 5-byte command, 12 bytes with length byte 3.
			byte [] newCommand = new byte[4+size + 2+1+1];
			newCommand[0] = 0xAA;
			newCommand[1] = 0x55;
			if(size == 1)
				newCommand[2] = 0;
			else
				newCommand[2] = System.Convert.ToByte(command.Length - 2);
			newCommand[3]=command[0];
			if(command.Length == 1)
				newCommand[4] = 0;
			else
				Array.Copy(command, 1, newCommand,4, command.Length-1);
			// The CRC covers bytes 1 to the end of the data and is written right after it; for a
			// 5-byte command bytes 1 to 7 give the CRC at 8 and 9.
			AddCrc(newCommand,  5+size-1);

			newCommand[newCommand.Length-2] = 0xAA;
			newCommand[newCommand.Length-1] = 0x03;
			// Stuffing comes last, so the CRC is computed over the unstuffed bytes.
			newCommand =AddAAs( newCommand);

			byte [] answer = media.SendCommand(newCommand, this.Timeout);
			if(answer == null)
			{
				if(OnError != null) 
					OnError("Response not valid", CommunicationStatus.COMMONERROR);
				return null;
			}
			int l = answer.Length;
			// OnSent is raised for any reply received, before it is validated.
			if(OnSent != null)
				OnSent(this, new EventArgs());
			byte [] answerPart = new byte[l];
			Array.Copy(answer, 0, answerPart, 0, l);
			answerPart =RemoveAAs(answerPart);
			if(!ValidAnswer(answerPart))
			{
				if(OnError != null) 
					OnError("Response not valid", CommunicationStatus.COMMONERROR);
				return null;
			}
			else
				return answerPart ;
		}
		/// <summary>
		/// Commands 0x88 never reach the panel: they are served from the cache, giving null for a
		/// block not loaded. Other commands are framed exactly as in SendInnerCommand.
		/// </summary>
		public override byte [] SendCommand(byte [] command)
		{
			if(command[0] == 0x88)
				return GetFromBases(command);

			//fix command
			this.FixSendLength(command);


			int size = 1;
			if(command.Length > 1)
				size = command.Length - 1;
			byte [] newCommand = new byte[4+size + 2+1+1];
			newCommand[0] = 0xAA;
			newCommand[1] = 0x55;
			if(size == 1)
				newCommand[2] = 0;
			else
				newCommand[2] = System.Convert.ToByte(command.Length - 2);
			newCommand[3]=command[0];
			if(command.Length == 1)
				newCommand[4] = 0;
			else
				Array.Copy(command, 1, newCommand,4, command.Length-1);
			AddCrc(newCommand,  5+size-1);

			newCommand[newCommand.Length-2] = 0xAA;
			newCommand[newCommand.Length-1] = 0x03;
			newCommand =AddAAs( newCommand);

				
			byte [] answer = media.SendCommand(newCommand,Timeout);
			if(answer == null)
			{
				if(OnError != null) 
					OnError("Response not valid", CommunicationStatus.COMMONERROR);
				return null;
			}
			int l = answer.Length;
			
			if(OnSent != null)
				OnSent(this, new EventArgs());
			byte [] answerPart = new byte[l];
			Array.Copy(answer, 0, answerPart, 0, l);
			answerPart =RemoveAAs(answerPart);
			if(!ValidAnswer(answerPart))
			{
				if(OnError != null) 
					OnError("Response not valid", CommunicationStatus.COMMONERROR);
				return null;
			}
			else
				return answerPart;
		}
		private bool ValidAnswer(byte [] buf)
		{
			// A frame has at least the 9 bytes of header, command, CRC and end mark.
			if(buf.Length < 9)
				return false;
			if(buf[0] != 0xAA || buf[1] != 0x55)
				return false;

			if(buf[buf.Length-2] != 0xAA || buf[buf.Length-1] != 0x03)
				return false;

			// The length byte must equal the frame length minus 9, matching how the sender sets
			// it: a 12-byte frame needs 3.
			if(buf[2] != System.Convert.ToByte(buf.Length-8-1))
				return false;
			// The CRC is recomputed over bytes 1 to Length-5 and compared with bytes Length-4 and
			// Length-3, in the order AddCrc writes them.
			byte []temp = new byte[buf.Length-5];
			Array.Copy(buf,1, temp, 0, temp.Length);
			CRCTool crc = new CRCTool();
			crc.Init(CRCTool.CRCCode.CRC_CCITT);
			byte [] crc1 =BitConverter.GetBytes(crc.crcbitbybit(temp));
			if(crc1[1] !=buf[buf.Length-4] ||  crc1[0] != buf[buf.Length-3])
				return false;
			return true;
		}
	
		/// <summary>
		/// len is the index where the CRC goes, and bytes 1 to len-1 are hashed. Byte 1 of
		/// BitConverter's output is written first, then byte 0.
		/// </summary>
		private void AddCrc(byte [] buff, int len)
		{
			byte [] temp = new byte[len-1];
			Array.Copy(buff,1, temp, 0, len-1);
			CRCTool crc = new CRCTool();
			crc.Init(CRCTool.CRCCode.CRC_CCITT);
			byte [] crc1 =BitConverter.GetBytes(crc.crcbitbybit(temp));
			buff[len] = crc1[1]; 
			buff[len+1] = crc1[0]; 
		}
		/// <summary>
		/// Doubles each 0xAA from index 4 up to the second CRC byte, leaving the AA 55 header and
		/// the AA 03 end mark single; body bytes 01 AA 02 come out as 01 AA AA 02. The 4096-byte
		/// work buffer bounds the stuffed frame, and a longer one throws IndexOutOfRangeException.
		/// </summary>
		private byte [] AddAAs(byte []buf)
		{
			byte [] res = new byte[4096];
			int j = 0;
			for(int i = 0 ; i < buf.Length; i ++)
			{
				if(i>3 && i<(buf.Length-2) && buf[i] == 0xAA)
				{
					res[j] = 0xAA;
					res[j+1] = 0xAA;
					j++;
				}
				else
				{
					res[j] = buf[i];
				}
				j++;
			}
			byte [] result = new byte[j];
			Array.Copy(res, 0, result, 0, j);
			return result ;
		}
		/// <summary>
		/// Undoes AddAAs: between index 4 and Length-4, an 0xAA keeps one copy and the byte after
		/// it is skipped without being checked.
		/// </summary>
		private byte [] RemoveAAs(byte []buf)
		{
			byte [] res = new byte[buf.Length];
			int j = 0;
			for(int i = 0 ; i < buf.Length;i ++)
			{
				if(i>3 && i<(buf.Length-3) && buf[i] == 0xAA)
				{
					res[j] = 0xAA;
					i++;
				}
				else
				{
					res[j] = buf[i];
				}
				j++;
			}
			byte [] result = new byte[j];
			Array.Copy(res, 0, result, 0, j);
			return result;
		}
		/// <summary>
		/// For 0x89 commands only, byte 4 becomes the number of bytes after it: a 9-byte command
		/// gets 4.
		/// </summary>
		private void FixSendLength(byte [] cmd)
		{
			if(cmd[0] != 0x89) 
				return;
			cmd[4] = System.Convert.ToByte(cmd.Length-5);
		}
		#region---------------CHARSETS------------------
		/// <summary>
		/// Two uppercase hex digits per byte, from pos for size bytes; {0x0A, 0xFF} gives "0AFF".
		/// </summary>
		private static string ByteArray2Hex(byte[] inarr, int pos, int size)
		{
			string ret = "";
			string ss = "";
			for (int i = pos; i < (pos+size); i++)
			{
				ss = System.Convert.ToString(inarr[i], 16);
				if(ss.Length==1)
					ss= "0" + ss;
				ret =  ret + ss;
			}
			return ret.ToUpper();
		}
		
		/// <summary>
		/// Hex of the string's UTF-16 little-endian bytes: "12" gives "31003200".
		/// </summary>
		private static string GetUnicodeValue(string s)
		{
			byte[] scriptUtf8 = Encoding.UTF8.GetBytes(s);
			byte[] scriptEnc = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, scriptUtf8);
			return ByteArray2Hex(scriptEnc, 0, scriptEnc.Length);
		}
		/// <summary>
		/// Keeps only the low nibble of each byte as one lowercase hex digit, so {0x31, 0x0A} gives
		/// "1a" and then "31006100".
		/// </summary>
		public static void NUMBER2TEXT(byte [] data, int bytePos, int length,ref string result)
		{
			string stmp = "";
			for(int i = bytePos; i < bytePos+length; i ++)
			{
				byte b = System.Convert.ToByte(data[i]&0x0F);
				stmp += System.Convert.ToString(b, 16);
			}
			result = GetUnicodeValue(stmp);
		}

		/// <summary>
		/// Like NUMBER2TEXT, but the digit count is read from data[bytePos] and the digits follow
		/// it.
		/// </summary>
		public static void PHONE2TEXT(byte [] data, int bytePos, int length,ref string result)
		{
			string stmp = "";
			for(int i = data[bytePos], j =bytePos+1; j <= bytePos + i; j ++)
			{
				byte b = System.Convert.ToByte(data[j]&0x0F);
				stmp += System.Convert.ToString(b, 16);
			}
			result = GetUnicodeValue(stmp);
		}
		/// <summary>
		/// The text is turned to bytes by CommonFuncs.String2ByteArray and read as UTF-16. Each
		/// character becomes one byte holding its hex digit value, right-padded with '0' to at
		/// least 6: "12" gives {1, 2, 0, 0, 0, 0}. A non-hex character makes Convert.ToByte throw
		/// FormatException.
		/// </summary>
		public static void TEXT2NUMBER(string data, ref byte [] result)
		{
			string stmp = Encoding.Unicode.GetString(CommonFuncs.String2ByteArray(data));
			while(stmp.Length<6)
				stmp += "0";
			byte [] _result = new byte[stmp.Length];
			for(int i = 0; i < stmp.Length; i ++)
				_result[i] = System.Convert.ToByte(stmp.Substring(i,1), 16);
			result = _result;
		}
		/// <summary>
		/// Same conversion, but left-padded to at least 4 digits: "12" gives {0, 0, 1, 2}.
		/// </summary>
		public static void TEXT2NUMBER_SIZE4(string data, ref byte [] result)
		{
			string stmp = Encoding.Unicode.GetString(CommonFuncs.String2ByteArray(data));
			while(stmp.Length<4)
				stmp = "0" + stmp;
			byte [] _result = new byte[stmp.Length];
			for(int i = 0; i < stmp.Length; i ++)
				_result[i] = System.Convert.ToByte(stmp.Substring(i,1), 16);
			result = _result;
		}

		/// <summary>
		/// Prefixes the digits with their count, the layout PHONE2TEXT reads: "123" gives {3, 1, 2,
		/// 3}.
		/// </summary>
		public static void TEXT2PHONE(string data, ref byte [] result)
		{
			string stmp = Encoding.Unicode.GetString(CommonFuncs.String2ByteArray(data));
			byte [] _result = new byte[stmp.Length+1];
			_result[0] = System.Convert.ToByte(_result.Length-1);
			for(int i = 0; i < stmp.Length; i ++)
				_result[i+1] = System.Convert.ToByte(stmp.Substring(i,1), 16);
			result = _result;
		}

		/// <summary>
		/// Parses each character as a decimal digit, and any character byte.Parse rejects becomes
		/// 0, so "1a2" gives {1, 0, 2}.
		/// </summary>
		public static void TEXT2BYTES(string data, ref byte [] result)
		{
			byte [] _data = new byte[data.Length];
			int i = 0;
			while(i < data.Length)
			{
				try
				{
					_data[i] = byte.Parse(data.Substring(i,1));
				}
				catch
				{
					_data[i] = 0;
				}
				i++;
			}
			result = _data;
		}
		#endregion
	}
}
