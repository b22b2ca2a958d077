using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class WebSocketClient {
    private async Task StartAsync() {
        while (await messageChannel.Reader.WaitToReadAsync()) {
            while (messageChannel.Reader.TryRead(out var request)) {
                RaiseMessageReceived(request.Payload);
                ProcessMessage(request);
            }
        }
    }

    private async Task HandleRequest() {
        var request = new JObject();

        request["type"] = "LISTEN";

        SendJson(request);
    }
}
