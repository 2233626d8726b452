/*
 * Adapts the native CVR reader calls to ICardRepository. The connection methods return the native
 * status codes unchanged, and each card field is a read-only property that calls the matching
 * native getter whenever it is read. SecondCardReader drives it in the order InitComm,
 * Authenticate, ReadContent, then the properties, then CloseComm. Text properties decode a
 * 256-byte buffer as GB2312 and return an empty string when the native call does not return 1 or
 * throws. The photo properties return null or an empty string on failure. The class has no fields,
 * so all reader state lives in the native library.
 */
using System;
using System.Text;

namespace Ellalix.ReaderService
{
    /// <summary>
    /// 华视读写器服务类
    /// </summary>
    public class CVRRepository : ICardRepository
    {
        /// <summary>
        /// Returns 1 when a port opens. A positive Port is opened directly, while 0 or a negative
        /// value starts a scan instead.
        /// </summary>
        public int InitComm(int Port=-1)
        {
            int nRet;
            try
            {
                if (Port > 0)
                {
                    nRet = CVRInterface.CVR_InitComm(Port);
                }
                else
                {
                    int nRet1 = -1;
                    // Tries ports 1001 to 1016 in order and stops at the first that returns 1. If
                    // none does, the code returned for 1016 becomes the result.
                    for(int i=1001;i<=1016;i++)
                    {
                        nRet1 = CVRInterface.CVR_InitComm(i);
                        if(nRet1==1)
                        {
                            break;
                        }
                    }
                    nRet = nRet1;
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }

            return nRet;
        }

        /// <summary>
        /// Returns the native close status. SecondCardReader calls this in a finally block after
        /// each read in which InitComm succeeded.
        /// </summary>
        public int CloseComm()
        {
            try
            {
                return CVRInterface.CVR_CloseComm();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public int Authenticate()
        {
            try
            {
                return CVRInterface.CVR_Authenticate();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Any Active of zero or below is replaced, 0 included, so the 0 mode described on
        /// CVR_Read_Content cannot be requested through this method.
        /// </summary>
        public int ReadContent(int Active = -1)
        {
            try
            {
                if (Active <= 0)    //没有传参数，则赋值为4
                {
                    Active = 4;       //4有卡则读卡，并认证
                }
                return CVRInterface.CVR_Read_Content(Active);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region ICardRepository的实现属性
        public string PeopleName
        {
            get
            {
                string Result = string.Empty;
                // nLen goes to the native call by reference as a length. The starting values
                // differ per field (30, 3, 70, 36), while every text buffer holds 256 bytes.
                int nLen = 30;
                byte[] pTemp = new byte[256];

                try
                {
                    // Passing ref pTemp[0] gives the native code the address of the array's first
                    // byte, so it writes straight into pTemp. Only a return of 1 counts as
                    // success; anything else leaves Result empty.
                    if (CVRInterface.GetPeopleName(ref pTemp[0], ref nLen) == 1)
                    {
                        // The whole 256-byte buffer is decoded, so trailing zero bytes become NUL
                        // characters that Replace removes. For example, a 4-byte GB2312 name
                        // followed by 252 zeros yields just the two-character name. Any exception,
                        // including one from the native call, is swallowed and the empty string is
                        // returned.
                        Result = Encoding.GetEncoding("GB2312").GetString(pTemp).Replace("\0", "").Trim();
                    }
                }
                catch { }
                finally
                {
                    pTemp = null;
                }
                return Result;
            }
        }

        public string PeopleNation
        {
            get
            {
                string Result = string.Empty;
                // Nation and sex pass a length of 3, far below the buffer size. Decoding works the
                // same as for the name.
                int nLen = 3;
                byte[] pTemp = new byte[256];

                try
                {
                    if (CVRInterface.GetPeopleNation(ref pTemp[0], ref nLen) == 1)
                    {
                        Result = Encoding.GetEncoding("GB2312").GetString(pTemp).Replace("\0", "").Trim();
                    }
                }
                catch { }
                finally
                {
                    pTemp = null;
                }
                return Result;
            }
        }

        public string PeopleBirthday
        {
            get
            {
                string Result = string.Empty;
                int nLen = 30;
                byte[] pTemp = new byte[256];

                try
                {
                    if (CVRInterface.GetPeopleBirthday(ref pTemp[0], ref nLen) == 1)
                    {
                        Result = Encoding.GetEncoding("GB2312").GetString(pTemp).Replace("\0", "").Trim();
                    }
                }
                catch { }
                finally
                {
                    pTemp = null;
                }
                return Result;
            }
        }

        public string PeopleAddress
        {
            get
            {
                string Result = string.Empty;
                // Address and issuing office pass the largest starting length, 70.
                int nLen = 70;
                byte[] pTemp = new byte[256];

                try
                {
                    if (CVRInterface.GetPeopleAddress(ref pTemp[0], ref nLen) == 1)
                    {
                        Result = Encoding.GetEncoding("GB2312").GetString(pTemp).Replace("\0", "").Trim();
                    }
                }
                catch { }
                finally
                {
                    pTemp = null;
                }
                return Result;
            }
        }

        public string PeopleIDCode
        {
            get
            {
                string Result = string.Empty;
                int nLen = 36;
                byte[] pTemp = new byte[256];

                try
                {
                    if (CVRInterface.GetPeopleIDCode(ref pTemp[0], ref nLen) == 1)
                    {
                        Result = Encoding.GetEncoding("GB2312").GetString(pTemp).Replace("\0", "").Trim();
                    }
                }
                catch { }
                finally
                {
                    pTemp = null;
                }
                return Result;
            }
        }

        public string Department
        {
            get
            {
                string Result = string.Empty;
                int nLen = 70;
                byte[] pTemp = new byte[256];

                try
                {
                    if (CVRInterface.GetDepartment(ref pTemp[0], ref nLen) == 1)
                    {
                        Result = Encoding.GetEncoding("GB2312").GetString(pTemp).Replace("\0", "").Trim();
                    }
                }
                catch { }
                finally
                {
                    pTemp = null;
                }
                return Result;
            }
        }

        public string StartDate
        {
            get
            {
                string Result = string.Empty;
                int nLen = 30;
                byte[] pTemp = new byte[256];

                try
                {
                    if (CVRInterface.GetStartDate(ref pTemp[0], ref nLen) == 1)
                    {
                        Result = Encoding.GetEncoding("GB2312").GetString(pTemp).Replace("\0", "").Trim();
                    }
                }
                catch { }
                finally
                {
                    pTemp = null;
                }
                return Result;
            }
        }

        public string EndDate
        {
            get
            {
                string Result = string.Empty;
                int nLen = 30;
                byte[] pTemp = new byte[256];

                try
                {
                    if (CVRInterface.GetEndDate(ref pTemp[0], ref nLen) == 1)
                    {
                        Result = Encoding.GetEncoding("GB2312").GetString(pTemp).Replace("\0", "").Trim();
                    }
                }
                catch { }
                finally
                {
                    pTemp = null;
                }
                return Result;
            }
        }

        public string PeopleSex
        {
            get
            {
                string Result = string.Empty;
                int nLen = 3;
                byte[] pTemp = new byte[256];

                try
                {
                    if (CVRInterface.GetPeopleSex(ref pTemp[0], ref nLen) == 1)
                    {
                        Result = Encoding.GetEncoding("GB2312").GetString(pTemp).Replace("\0", "").Trim();
                    }
                }
                catch { }
                finally
                {
                    pTemp = null;
                }
                return Result;
            }
        }

        /// <summary>
        /// Returns the photo bytes in a new array sized exactly to the length the native call
        /// reports. Returns null when the call does not return 1 or when anything throws.
        /// </summary>
        public byte[] PeoplePhoto
        {
            get
            {
                int nLen = 0;
                // nLen starts at 0 and is read back after the call as the number of bytes written
                // into the 38862-byte buffer.
                byte[] pTemp = new byte[38862];

                try
                {
                    if (CVRInterface.GetBMPData(ref pTemp[0], ref nLen) == 1)
                    {
                        byte[] retArray = new byte[nLen];
                        // If the reported length is larger than the buffer, Array.Copy throws; the
                        // catch swallows it and the property returns null.
                        Array.Copy(pTemp, 0, retArray, 0, nLen);
                        return retArray;
                    }
                }
                catch { }
                finally
                {
                    pTemp = null;
                }
                return null;
            }
        }

        /// <summary>
        /// Calls GetBMPData again on its own rather than reusing PeoplePhoto, so reading both
        /// properties makes two native calls. On failure this returns an empty string, not null.
        /// </summary>
        public string PeoplePhotoBase64
        {
            get
            {
                string nRet = string.Empty;
                int nLen = 0;
                byte[] pTemp = new byte[38862];
                try
                {
                    if (CVRInterface.GetBMPData(ref pTemp[0], ref nLen) == 1)
                    {
                        byte[] retArray = new byte[nLen];
                        Array.Copy(pTemp, 0, retArray, 0, nLen);

                        // Base64 output is about a third larger than the input: a 3000-byte image
                        // becomes a 4000-character string.
                        nRet = Convert.ToBase64String(retArray);
                        retArray = null;
                    }
                }
                catch { }
                finally
                {
                    pTemp = null;
                }
                return nRet;
            }
        }
        #endregion
    }
}
