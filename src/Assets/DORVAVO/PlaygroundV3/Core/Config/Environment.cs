/*
 * Environment choices with Automatic as the zero default; inside Playground this name hides
 * System.Environment.
 */
using System;

namespace Playground
{
  public enum Environment
  {
    Automatic,
    UAT,
    Cert,
    Cert2,
    Prod
  }
}
