namespace SaveGame
{
    /// <summary>
    /// A component whose state is kept in the save game. Saveable collects these on its game object
    /// and SaveGameManager calls Save before writing and Load when the object registers.
    /// </summary>
    public interface ISaveble
    {
        void Save(SaveData saveData);
        void Load(SaveData saveData);
    }
}
