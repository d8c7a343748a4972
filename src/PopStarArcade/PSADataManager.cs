/*
 * Holds the game, play and save data, with gameData marked DataObservable.
 */
using NorneFen;

namespace PopStarArcade
{
    public class PSADataManager : ManagerBase<PSADataManager>
    {
        [DataObservable]
        public PSAGameData gameData;

        public PSAPlayData playData;

        public PSASaveData saveData;
    }
}
