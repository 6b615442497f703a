namespace Ragtime.Data {
  /// <summary>
  /// The kind of database server behind a Provider.
  /// </summary>
  public enum ProviderType {
    SqlServer,
    PostgreSql
  }
}
