public class EventBase
{
}
