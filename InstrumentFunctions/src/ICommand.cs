/*
 * Command contract: a single Execute method that returns an int.
 */
namespace InstrumentFunctions
{
    namespace Command
    {
        public interface ICommand
        {
            int Execute();
        }
    }
}
