/*
 * Wraps the static ICRInterface card-reader calls behind ICardRepository. Four methods return the
 * status integers of ICRInterface's open, close, authenticate and read-content calls unchanged.
 * Each text property allocates a fresh StringBuilder, lets one native getter fill it and returns
 * its text, while the two photo properties first call GetBmpPhotoExt and then fetch the picture as
 * Base64. Apart from the two size constants no state is kept, and nothing checks status codes or
 * call order, so each getter reads whatever ICRInterface holds at that moment. Method failures
 * reach the caller; property failures are swallowed and give an empty string, or null for the byte
 * photo.
 */
using System;
using System.Text;

namespace Ellalix.ReaderService
{
    public class ICRRepository : ICardRepository
    {
        //string buffer size
        private const int cbDataSize = 128;
        //photo buffer size
        private const int GphotoSize = 1024 * 256;

        //讀卡機初始化
        public int InitComm(int Port = -1)
        {
            int status;
            try
            {
                // The status from InitCommExt is returned as is; this method does not interpret
                // it.
                status =  ICRInterface.InitCommExt();
                
            }
            catch (Exception e)
            {
                throw e;
            }
            return status;
        }
        /// <summary>
        /// Like the other status methods, any exception from ICRInterface reaches the caller rather
        /// than being turned into a status value.
        /// </summary>
        public int CloseComm()
        {
            int status;
            try
            {
                status = ICRInterface.CloseComm();
            }
            catch (Exception e)
            {
                throw e;
            }
            return status;
        }
        public int Authenticate()
        {
            int status;
            try
            {
                // The result is not stored, so the getters below run whether or not authentication
                // succeeded.
                status = ICRInterface.Authenticate();
            }
            catch (Exception e)
            {
                throw e;
            }
            return status;
        }
        public int ReadContent(int Active = -1)
        {
            int status;
            try
            {
                // Zero and negative values, including the default -1, become 1 before the native
                // call; for example ReadContent() and ReadContent(0) both send 1, while
                // ReadContent(3) sends 3.
                if (Active <= 0)
                {
                    Active = 1;
                }
                status = ICRInterface.Read_Content(Active);
            }
            catch (Exception e)
            {
                throw e;
            }
            return status;
        }
        public string PeopleName
        {
            get
            {
                // Starts empty so a failing native call yields an empty string rather than null;
                // the same pattern repeats in every text property down to PeopleSex.
                string PerString = string.Empty;
                StringBuilder dataString = new StringBuilder(cbDataSize);
                try
                {
                    // The native getter receives the builder and its length, and the result is
                    // read back from the builder once the call returns.
                    ICRInterface.getName(dataString, cbDataSize);
                    PerString = dataString.ToString();
                }
                catch
                {
                }
                finally
                {
                    dataString = null;
                }
                return PerString;
            }
        }
        public string PeopleNation
        {
            get
            {
                string PerString = string.Empty;
                StringBuilder dataString = new StringBuilder(cbDataSize);
                try
                {
                    ICRInterface.getNation(dataString, cbDataSize);
                    PerString = dataString.ToString();
                }
                catch
                {
                }
                finally
                {
                    dataString = null;
                }
                return PerString;
            }
        }
        public string PeopleBirthday
        {
            get
            {
                string PerString = string.Empty;
                StringBuilder dataString = new StringBuilder(cbDataSize);
                try
                {
                    ICRInterface.getBirthdate(dataString, cbDataSize);
                    PerString = dataString.ToString();
                }
                catch
                {
                }
                finally
                {
                    dataString = null;
                }
                return PerString;
            }
        }
        public string PeopleAddress
        {
            get
            {
                string PerString = string.Empty;
                StringBuilder dataString = new StringBuilder(cbDataSize);
                try
                {
                    ICRInterface.getAddress(dataString, cbDataSize);
                    PerString = dataString.ToString();
                }
                catch
                {
                }
                finally
                {
                    dataString = null;
                }
                return PerString;
            }
        }
        public string PeopleIDCode
        {
            get
            {
                string PerString = string.Empty;
                StringBuilder dataString = new StringBuilder(cbDataSize);
                try
                {
                    ICRInterface.getIDNum(dataString, cbDataSize);
                    PerString = dataString.ToString();
                }
                catch
                {
                }
                finally
                {
                    dataString = null;
                }
                return PerString;
            }
        }
        public string Department
        {
            get
            {
                string PerString = string.Empty;
                StringBuilder dataString = new StringBuilder(cbDataSize);
                try
                {
                    ICRInterface.getIssue(dataString, cbDataSize);
                    PerString = dataString.ToString();
                }
                catch
                {
                }
                finally
                {
                    dataString = null;
                }
                return PerString;
            }
        }
        public string StartDate
        {
            get
            {
                string PerString = string.Empty;
                StringBuilder dataString = new StringBuilder(cbDataSize);
                try
                {
                    // The date text is returned exactly as the native call supplies it; no parsing
                    // or validation happens here, nor in EndDate below.
                    ICRInterface.getEffectedDate(dataString, cbDataSize);
                    PerString = dataString.ToString();
                }
                catch
                {
                }
                finally
                {
                    dataString = null;
                }
                return PerString;
            }
        }
        public string EndDate
        {
            get
            {
                string PerString = string.Empty;
                StringBuilder dataString = new StringBuilder(cbDataSize);
                try
                {
                    ICRInterface.getExpiredDate(dataString, cbDataSize);
                    PerString = dataString.ToString();
                }
                catch
                {
                }
                finally
                {
                    dataString = null;
                }
                return PerString;
            }
        }
        public string PeopleSex
        {
            get
            {
                string PerString = string.Empty;
                StringBuilder dataString = new StringBuilder(cbDataSize);
                try
                {
                    ICRInterface.getSex(dataString, cbDataSize);
                    PerString = dataString.ToString();
                }
                catch
                {
                }
                finally
                {
                    dataString = null;
                }
                return PerString;
            }
        }
        public byte[] PeoplePhoto
        {
            get
            {
                // The capacity and the length passed to getBMPPhotoBase64 both come from
                // GphotoSize, so the native call stays inside the builder.
                StringBuilder dataString = new StringBuilder(GphotoSize);
                try
                {
                    // Both native calls run again on every read of this property, so repeated
                    // access repeats the photo fetch.
                    ICRInterface.GetBmpPhotoExt();
                    ICRInterface.getBMPPhotoBase64(dataString, GphotoSize);
                    // Convert.FromBase64String throws FormatException for text that is not valid
                    // Base64, and the empty catch turns that into a null result.
                    return Convert.FromBase64String(dataString.ToString());
                }
                catch
                {
                }
                finally {
                    dataString = null;
                }
                // Reached only after an exception was caught, so callers must handle null here,
                // unlike the text properties.
                return null;
            }
        }
        public string PeoplePhotoBase64
        {
            get
            {
                string PerString = string.Empty;
                StringBuilder dataString = new StringBuilder(GphotoSize);
                try
                {
                    // Same two calls as PeoplePhoto, but the Base64 text is returned undecoded and
                    // a failure yields an empty string instead of null.
                    ICRInterface.GetBmpPhotoExt();
                    ICRInterface.getBMPPhotoBase64(dataString, GphotoSize);
                    PerString = dataString.ToString();
                }
                catch
                {
                }
                finally {
                    dataString = null;
                }
                return PerString;
            }
        }
    }
}
