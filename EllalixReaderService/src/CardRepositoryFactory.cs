/*
 * Maps a reader name, matched without regard to case, to a new repository: CVR gives
 * CVRRepository, ICR gives ICRRepository, and any other name gives null.
 */
using System;

namespace Ellalix.ReaderService
{
    public class CardRepositoryFactory
    {
        public static ICardRepository GetRepository(string name="CVR")
        {
            switch(name.ToUpper())
            {
                case "CVR":
                    return new CVRRepository();
                case "ICR":
                    return new ICRRepository();
                default:
                    return null;
            }
        }
    }
}
