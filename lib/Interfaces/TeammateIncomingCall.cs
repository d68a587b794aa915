/*
 * Identifies a teammate's call by call id, teammate number and caller number.
 */
namespace Interfaces
{
    public class TeammateIncomingCall
    {
        public string CallId { get; set; }
        public string TeammateNumber { get; set; }
        public string CallerNumber { get; set; }
    }
}
