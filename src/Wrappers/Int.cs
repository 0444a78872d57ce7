namespace Common.Wrappers
{
    /// <summary>
    /// A boxed int that parameter lists tell apart from other objects by its type.
    /// </summary>
    public class Int
    {
        public Int(int value)
        {
            this.Value = value;
        }

        public int Value { get; set; }
    }
}
