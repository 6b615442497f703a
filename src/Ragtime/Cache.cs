/*
 * Wraps a single T value accessible only within this assembly.
 */
namespace Ragtime;

public class Cache <T>
  {
  internal T Value;
  }
