/*
 * Reads an identity card through the Comm device wrappers and returns its fields in a Hashtable.
 * ReadCardId selects the USB interface, then requires OpenPort, GetState and ReadCard to each
 * return 0 in that order, throwing at the first nonzero result. After a successful read it loads a
 * photo file and a UTF-16 text file from disk. It then slices the text at fixed character offsets
 * and uses ConvertDate to turn the eight-digit birthday into a parseable date.
 */
using System;
using System.Collections;
using System.Text;

namespace IdShengSi
{
    public class IDInterfaceInvoke
    {
        /// <summary>
        /// Raw bytes of wz.txt, kept as a field so the same buffer is overwritten on each call.
        /// </summary>
        public byte[] data = new byte[256];
        /// <summary>
        /// 256 bytes decode to 128 characters, so only the first 128 positions are filled by a full
        /// read and the rest stay as NUL characters.
        /// </summary>
        public char[] chardata = new char[256];
        /// <summary>
        /// 读取身份证
        /// </summary>
        public String ReadCardId(String port, out Hashtable ht)
        {
            Comm.Idport idPort = new Comm.Idport();
            idPort.ModeByHardface(Comm.ShengTypes.sUsb, port);

            Hashtable htResult = new Hashtable();
            // Zero means success for every device call, and any other value throws, so the out
            // Hashtable is only assigned on the success path.
            if (Comm.IShengSi.OpenPort() == 0)
            {
                try
                {
                    if (Comm.IShengSi.GetState() == 0)
                    {
                        if (Comm.IShengSi.ReadCard() == 0)
                        {
                            byte[] picture = null;
                            #region
                            // The photo is optional and Photo is null when ZP.bmp is absent.
                            // Deleting the file after reading stops a later read from picking up
                            // this card's photo.
                            string pictureFile = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "ZP.bmp";
                            if (System.IO.File.Exists(pictureFile))
                            {
                                picture = System.IO.File.ReadAllBytes(pictureFile);
                                System.IO.File.Delete(pictureFile);
                            }
                            #endregion

                            // Unlike the photo, wz.txt is looked up in the current directory
                            // rather than the application base, and a missing file throws.
                            using (System.IO.FileStream fs = new System.IO.FileStream(System.Environment.CurrentDirectory + "\\wz.txt", System.IO.FileMode.Open))
                            {
                                fs.Read(data, 0, data.Length);
                                fs.Close();
                            }

                            // Swaps each byte pair, so 0x4E 0x00 becomes 0x00 0x4E and
                            // little-endian text decodes with the big-endian decoder. Only even i
                            // swap, so i+1 never passes 255.
                            for (int i = 0; i < data.Length; i++)
                            {
                                if ((i % 2) == 0)
                                {
                                    byte b = data[i];
                                    data[i] = data[i + 1];
                                    data[i + 1] = b;
                                }
                            }
                            Decoder dec = Encoding.BigEndianUnicode.GetDecoder();
                            dec.GetChars(data, 0, data.Length, chardata, 0);
                            string wz = new string(chardata);
                            // Fixed character layout: name 0-14, sex 15, birthday 18-25, address
                            // 26-60, ID 61-78, with characters 16-17 not read.
                            string name = wz.Substring(0, 15).Trim();
                            string sex = wz.Substring(15, 1).Trim();
                            string birthday = wz.Substring(18, 8).Trim();
                            string address = wz.Substring(26, 35).Trim();
                            string ID = wz.Substring(61, 18).Trim();
                            // For example, 19900101 becomes "1990-01-01 00:00:00" before parsing.
                            DateTime dtBirthday = Convert.ToDateTime(ConvertDate(birthday, 1) + " 00:00:00");

                            htResult.Add("Name", name);//姓名
                            htResult.Add("Sex", sex);//性别
                            htResult.Add("CertNo", ID);//身份证号
                            htResult.Add("Birthday", dtBirthday);//出生日期	
                            htResult.Add("Address", address);//地址
                            htResult.Add("Photo", picture);//照片数组

                            ht = htResult;
                            return "Success";
                        }
                        else
                        {
                            throw new Exception("读卡信息失败");
                        }
                    }
                    else
                    {
                        throw new Exception("连接设备失败");
                    }
                }
                finally
                {
                    // Runs after a successful open whether the read succeeds or throws; when
                    // OpenPort fails nothing is closed.
                    Comm.IShengDun.CloseComm();
                }
            }
            else
            {
                throw new Exception("打开端口失败");
            }
        }

        /// <summary>
        /// Mode 1 gives yyyy-MM-dd, and mode 2 gives yyyy.MM.dd or passes the literal 长期 through
        /// unchanged. Only the first eight characters are used, and shorter input or any other mode
        /// returns an empty string.
        /// </summary>
        private string ConvertDate(string str, int mode)
        {
            string Year;
            string Month;
            string Day;
            if (1 == mode)
            {
                if (str.Length >= 8)
                {
                    Year = str.Substring(0, 4);
                    Month = str.Substring(4, 2);
                    Day = str.Substring(6, 2);
                    return string.Format("{0}-{1}-{2}", Year, Month, Day);
                }
            }
            else if (2 == mode)
            {
                if (str.Equals("长期"))
                {
                    return "长期";
                }
                else
                {
                    if (str.Length >= 8)
                    {
                        Year = str.Substring(0, 4);
                        Month = str.Substring(4, 2);
                        Day = str.Substring(6, 2);
                        return string.Format("{0}.{1}.{2}", Year, Month, Day);
                    }
                }
            }
            return "";
        }
    }
}
