using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class WebSocketClient {
    private async Task StartAsync() {
        while (await messageChannel.Reader.WaitToReadAsync()) {
            while (messageChannel.Reader.TryRead(out var request)) {
                RaiseMessageReceived(request.Message);
                ProcessMessage(request);
            }
        }
    }

    private void ProcessMessage(QueuedMessage request) {
        switch ((string)request.Message["type"]) {
            case "PONG":
                closeTaskSource?.TrySetResult(true);
                break;
        }
    }

    private async Task HandleRequest() {
        var request = new JObject();

        request["type"] = "LISTEN";

        SendJson(request);
    }
}
