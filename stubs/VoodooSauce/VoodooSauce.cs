// Stand-in for the publisher's SDK (VoodooSauce): only GetPlayerCohort, which returns the cohort named
// by the environment variable COHORT, "" when it is unset.
using System;

public static class VoodooSauce
{
    public static string GetPlayerCohort() => Environment.GetEnvironmentVariable("COHORT") ?? "";
}
