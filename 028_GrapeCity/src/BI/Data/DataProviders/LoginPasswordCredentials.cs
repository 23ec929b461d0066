/*
 * Immutable value that pairs a login with a password, both set only by the constructor; the
 * default struct value leaves both null.
 */
using System;

namespace GrapeCity.BI.Data.DataProviders
{
  [Obsolete("Write your own class and use it.")]
  public struct LoginPasswordCredentials
  {
    private readonly string login;
    private readonly string password;

    public LoginPasswordCredentials(string login, string password)
    {
      this = new LoginPasswordCredentials();
      this.password = password;
      this.login = login;
    }

    public readonly string Login => this.login;

    public readonly string Password => this.password;
  }
}
