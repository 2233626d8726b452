/*
 * Picks a card repository by reader name and runs a complete ID card read through it. The
 * repository is created by CardRepositoryFactory when ReaderStyle is set, or lazily on the first
 * InitComm. Until then, and whenever the name is unknown, each operation returns -1. ReadIDCard
 * runs InitComm, Authenticate and ReadContent with their defaults, copies the fields into an
 * IDCardContext, and closes the port whenever the open succeeded.
 */
namespace Ellalix.ReaderService
{
    public class SecondCardReader
    {
        private ICardRepository cardRepository = null;
        public int InitComm(int Port = -1)
        {
            if(cardRepository==null)
            {
                // Uses the current readerStyle, "ICR" unless ReaderStyle was set. An unknown name
                // leaves the field null, and the method then returns -1.
                cardRepository = CardRepositoryFactory.GetRepository(readerStyle);
            }

            if (cardRepository != null)
            {
                return cardRepository.InitComm(Port);
            }

            return -1;
        }

        public int CloseComm()
        {
            if (cardRepository != null)
            {
                return cardRepository.CloseComm();
            }

            return -1;
        }

        public int Authenticate()
        {
            if (cardRepository != null)
            {
                return cardRepository.Authenticate();
            }

            return -1;
        }

        public int ReadContent(int Active=-1)
        {
            if (cardRepository != null)
            {
                return cardRepository.ReadContent(Active);
            }

            return -1;
        }

        private string readerStyle = "ICR";
        public string ReaderStyle {
            get { return readerStyle; }
            set { readerStyle = value;
                if (cardRepository != null)     //如果原来的读卡器不为空则释放
                {
                    cardRepository = null;
                }
                // A new repository is created on every set, even for the same name, and the old
                // one is dropped without CloseComm being called.
                cardRepository = CardRepositoryFactory.GetRepository(readerStyle);
            }
        }

        /// <summary>
        /// 读取身份证数据
        /// </summary>
        /// <param name="ReaderStyle">读卡器类型CVR或ICR</param>
        /// <returns></returns>
        public IDCardHelper.IDCardContext ReadIDCard(string ReaderStyle)
        {
            IDCardHelper.IDCardContext IDCardResult = null;

            try
            {
                 if (!string.IsNullOrEmpty(ReaderStyle))    //如果传入的不是空，则以传入的参数为准，有些机器是二代证老款，新款机都能读
                {
                    this.ReaderStyle = ReaderStyle;
                }
                //1、初始化连接读卡器，有些可能会报错这里无法连接，抛出例外，需要外部try捕获
                if (InitComm() == 1)
                {
                    try
                    {
                        //2、读卡器认证读卡
                        if (Authenticate() == 1 && ReadContent() == 1)      //这三步里只要有一步不成功则返回null
                        {
                            //3、逐个赋值给身份证件数据类实例
                            IDCardResult = new IDCardHelper.IDCardContext();
                            // Each getter calls into the reader library again at this point.
                            IDCardResult.PeopleName = this.cardRepository?.PeopleName;
                            IDCardResult.PeopleNation = this.cardRepository?.PeopleNation;
                            IDCardResult.PeopleBirthday = this.cardRepository?.PeopleBirthday;
                            IDCardResult.PeopleAddress = this.cardRepository?.PeopleAddress;
                            IDCardResult.PeopleIDCode = this.cardRepository?.PeopleIDCode;
                            IDCardResult.Department = this.cardRepository?.Department;
                            IDCardResult.StartDate = this.cardRepository?.StartDate;
                            IDCardResult.EndDate = this.cardRepository?.EndDate;
                            IDCardResult.PeopleSex = this.cardRepository?.PeopleSex;
                            IDCardResult.PeoplePhotoBase64 = this.cardRepository?.PeoplePhotoBase64;
                        }
                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        // Runs only when InitComm returned 1, and runs both after the field reads
                        // and after an exception, so this method does not leave the port open.
                        CloseComm();
                    }
                }
            }
            catch
            {
                throw;
            }

            // Null when InitComm, Authenticate or ReadContent did not return 1. Authenticate
            // failing skips ReadContent, because && stops at the first false. Exceptions from any
            // step reach the caller.
            return IDCardResult;
        }
    }
}
