/// <summary>
/// Holds just a message and adds no data of its own.
/// </summary>
public class MessageException : System.Exception {
    public MessageException(string message) : base(message) {
    }
}
