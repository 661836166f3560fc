/*
 * Declares twelve AsyncCompletedEventArgs subclasses named after licence operations, each adding
 * nothing to its base. Every constructor passes the error, the cancelled flag and the caller's
 * user state straight through. Because the constructors are internal, only this assembly can
 * create them, while handlers anywhere can read Error, Cancelled and UserState.
 */
using System;
using System.ComponentModel;

namespace Torritix.Connections.LicensingClient.Proxy
{
    // Event data of the asynchronous service calls; nothing raises them yet.
    public class GetRolePrivilegesCompletedEventArgs : AsyncCompletedEventArgs { internal GetRolePrivilegesCompletedEventArgs(Exception e, bool cancelled, object userState) : base(e, cancelled, userState) { } }
    /// <summary>
    /// Like every class here, this one carries no Result property, so a completed call reports only
    /// what the base class holds.
    /// </summary>
    public class GetPrivilegesCompletedEventArgs : AsyncCompletedEventArgs { internal GetPrivilegesCompletedEventArgs(Exception e, bool cancelled, object userState) : base(e, cancelled, userState) { } }
    public class GetLicensesCompletedEventArgs : AsyncCompletedEventArgs { internal GetLicensesCompletedEventArgs(Exception e, bool cancelled, object userState) : base(e, cancelled, userState) { } }
    /// <summary>
    /// RaiseExceptionIfNecessary on the base throws TargetInvocationException wrapping Error when
    /// one is set. It throws InvalidOperationException when cancelled is true and Error is null, so
    /// handlers check Cancelled before using an outcome.
    /// </summary>
    public class GetLicenseCompletedEventArgs : AsyncCompletedEventArgs { internal GetLicenseCompletedEventArgs(Exception e, bool cancelled, object userState) : base(e, cancelled, userState) { } }
    public class DeleteLicenseCompletedEventArgs : AsyncCompletedEventArgs { internal DeleteLicenseCompletedEventArgs(Exception e, bool cancelled, object userState) : base(e, cancelled, userState) { } }
    public class ImportLicenseCompletedEventArgs : AsyncCompletedEventArgs { internal ImportLicenseCompletedEventArgs(Exception e, bool cancelled, object userState) : base(e, cancelled, userState) { } }
    public class ExportLicenseCompletedEventArgs : AsyncCompletedEventArgs { internal ExportLicenseCompletedEventArgs(Exception e, bool cancelled, object userState) : base(e, cancelled, userState) { } }
    public class ViewLicensesCompletedEventArgs : AsyncCompletedEventArgs { internal ViewLicensesCompletedEventArgs(Exception e, bool cancelled, object userState) : base(e, cancelled, userState) { } }
    public class ViewLicenseStatisticsCompletedEventArgs : AsyncCompletedEventArgs { internal ViewLicenseStatisticsCompletedEventArgs(Exception e, bool cancelled, object userState) : base(e, cancelled, userState) { } }
    /// <summary>
    /// userState comes back unchanged, which lets a handler tell apart several pending calls of the
    /// same operation.
    /// </summary>
    public class TestLicenseCompletedEventArgs : AsyncCompletedEventArgs { internal TestLicenseCompletedEventArgs(Exception e, bool cancelled, object userState) : base(e, cancelled, userState) { } }
    public class RelinquishLicenseCompletedEventArgs : AsyncCompletedEventArgs { internal RelinquishLicenseCompletedEventArgs(Exception e, bool cancelled, object userState) : base(e, cancelled, userState) { } }
    public class RelinquishLicensesCompletedEventArgs : AsyncCompletedEventArgs { internal RelinquishLicensesCompletedEventArgs(Exception e, bool cancelled, object userState) : base(e, cancelled, userState) { } }
}
