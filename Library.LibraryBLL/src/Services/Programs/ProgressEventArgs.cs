using System;

namespace Library.LibraryBLL.Services.Programs
{
    /// <summary>
    /// The step an export has reached out of its ProgressMaximum steps.
    /// </summary>
    public class ProgressChangedEventArgs : EventArgs
    {
        public ProgressChangedEventArgs(int value, int maximum)
        {
            Value = value;
            Maximum = maximum;
        }

        public int Value { get; private set; }

        public int Maximum { get; private set; }
    }

    /// <summary>
    /// Raised once an export has finished successfully.
    /// </summary>
    public class ProgressCompletedEventArgs : EventArgs
    {
    }
}
