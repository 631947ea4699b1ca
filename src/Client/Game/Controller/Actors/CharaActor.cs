namespace Client.Game.Controller.Actors
{
    /// <summary>
    /// A party member in the dungeon: progress is how far along the route it has come, and index is
    /// its rank by progress (0 for the one furthest ahead).
    /// </summary>
    public class CharaActor : BaseObjectActor
    {
        public int progress;
        public int index;

        public bool IsAlive()
        {
            return model.GetHp() > 0;
        }
    }
}
