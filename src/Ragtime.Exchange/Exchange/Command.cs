/*
 * Possible outcomes of processing one queued message, each choosing the message's next status.
 */
namespace Ragtime.Exchange
{
  public enum Command
  {
    Keep = 0,
    Ok = 1,
    Fail = 2,
    Retry = 3
  }
}
