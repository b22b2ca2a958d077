using Newtonsoft.Json;
using System;

/// <summary>
/// Represents Channel Prediction Event.
/// </summary>
/// <seealso cref="T:System.EventArgs" />
public class PredictionEventArgs : EventArgs
{
  /// <summary>
  /// Initializes a new instance of the <see cref="T:PredictionEventArgs" /> class.
  /// </summary>
  public PredictionEventArgs() { }

  /// <summary>
  /// Initializes a new instance of the <see cref="T:PredictionEventArgs" /> class.
  /// </summary>
  /// <param name="obj">The object.</param>
  /// <exception cref="T:System.NullReferenceException">Is thrown when a null reference is used in an
  /// invalid manner.</exception>
  public PredictionEventArgs(PredictionPayload obj)
  {
    EventDateTime = DateTime.Now;
    ChannelId = obj.data.channel_id;
    EventKind = obj.type;
    Status = obj.status;
    Id = obj.data.id;
    CreatedAt = obj.data.created_at;
    EndedAt = obj.data.ended_at;
    LockedAt = obj.data.locked_at;
    Title = obj.data.title;
    CreatedBy = obj.data.created_by;
    EndedBy = obj.data.ended_by;
    LockedBy = obj.data.locked_by;
    PredictionWindow = obj.data.prediction_window_seconds;
    Outcomes = obj.data.outcomes;
  }

  /// <summary>
  /// Gets the Datetime when this event was received.
  /// </summary>
  /// <value>
  /// The Datetime.
  /// </value>
  [JsonProperty("dateTime")]
  public DateTime EventDateTime { get; set; }

  /// <summary>
  /// Gets the Channels Id.
  /// </summary>
  /// <value>
  /// The Id.
  /// </value>
  [JsonProperty("channelId")]
  public string ChannelId { get; set; }

  /// <summary>
  /// Gets the Prediction events type.
  /// </summary>
  /// <value>
  /// The Type.
  /// </value>
  [JsonProperty("type")]
  public ChangeKind EventKind { get; set; }

  /// <summary>
  /// Gets the Prediction Status.
  /// </summary>
  /// <value>
  /// The Status.
  /// </value>
  [JsonProperty("status")]
  public PredictionStatus Status { get; set; }

  /// <summary>
  /// Gets the unique prediction ID.
  /// </summary>
  /// <value>
  /// The Id.
  /// </value>
  [JsonProperty("id")]
  public Guid Id { get; set; }

  /// <summary>
  /// Gets the prediction question.
  /// </summary>
  /// <value>
  /// The Title.
  /// </value>
  [JsonProperty("title")]
  public string Title { get; set; }

  /// <summary>
  /// Gets the Datetime when the prediction started.
  /// </summary>
  /// <value>
  /// The Datetime.
  /// </value>
  [JsonProperty("createdAt")]
  public DateTime CreatedAt { get; set; }

  /// <summary>
  /// Gets the Datetime when the prediction ended.
  /// </summary>
  /// <value>
  /// The Datetime.
  /// </value>
  [JsonProperty("endedAt")]
  public DateTime? EndedAt { get; set; }

  /// <summary>
  /// Gets the Datetime when the prediction was locked and no additional votes are accepted.
  /// </summary>
  /// <value>
  /// The Datetime.
  /// </value>
  [JsonProperty("lockedAt")]
  public DateTime? LockedAt { get; set; }

  /// <summary>
  /// Gets the user who created this prediction.
  /// </summary>
  /// <value>
  /// The user.
  /// </value>
  [JsonProperty("createdBy")]
  public PredictionUser CreatedBy { get; set; }

  /// <summary>
  /// Gets the user who ended this prediction.
  /// </summary>
  /// <value>
  /// The user.
  /// </value>
  [JsonProperty("endedBy")]
  public PredictionUser EndedBy { get; set; }

  /// <summary>
  /// Gets the user who locked this prediction.
  /// </summary>
  /// <value>
  /// The user.
  /// </value>
  [JsonProperty("lockedBy")]
  public PredictionUser LockedBy { get; set; }

  /// <summary>
  /// Gets the Duration of the prediction in seconds.
  /// </summary>
  /// <value>
  /// The Prediction Window.
  /// </value>
  [JsonProperty("predictionWindow")]
  public int PredictionWindow { get; set; }

  /// <summary>
  /// Gets the Possible prediction outcomes.
  /// </summary>
  /// <value>
  /// The Outcomes.
  /// </value>
  [JsonProperty("outcomes")]
  public System.Collections.Generic.List<PredictionOutcome> Outcomes;
}

/// <summary>
/// Represents Channel Prediction Event.
/// </summary>
/// <seealso cref="T:PredictionEventArgs" />
public class ChannelPredictionEvent : PredictionEventArgs
{
  /// <summary>
  /// Initializes a new instance of the <see cref="T:ChannelPredictionEvent" /> class.
  /// </summary>
  public ChannelPredictionEvent() { }

  /// <summary>
  /// Initializes a new instance of the <see cref="T:ChannelPredictionEvent" /> class.
  /// </summary>
  /// <param name="obj">The object.</param>
  public ChannelPredictionEvent(PredictionPayload obj) : base(obj) { }
}
