// Stand-in for Prime31's P31Error: the error a failed dialog reports.
namespace Prime31
{
    public class P31Error
    {
        public string message;

        public override string ToString()
        {
            return message;
        }
    }
}
