/*
 * Declares a card reader contract. InitComm and CloseComm handle the port, Authenticate and
 * ReadContent handle a card, and read-only properties expose the person fields read, with the
 * photo as raw bytes and as Base64.
 */
namespace Ellalix.ReaderService
{
    public interface ICardRepository
    {
        int InitComm(int Port = -1);
        int CloseComm();

        int Authenticate();
        int ReadContent(int Active = -1);

        string PeopleName { get; }
        string PeopleNation { get; }
        string PeopleBirthday { get; }
        string PeopleAddress { get; }
        string PeopleIDCode { get; }
        string Department { get; }
        string StartDate { get; }
        string EndDate { get; }
        string PeopleSex { get; }
        byte[] PeoplePhoto { get; }
        string PeoplePhotoBase64 { get; }
    }
}
