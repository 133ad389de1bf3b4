namespace Assets.Scripts
{
    public static class ArrayExtensions
    {
        public static T[] InitializeArray<T>(int length) where T : new()
        {
            var array = new T[length];
            for (int i = 0; i < length; i++)
            {
                array[i] = new T();
            }
            return array;
        }
    }
}
