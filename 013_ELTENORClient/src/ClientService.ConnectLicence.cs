/*
 * Checks the licence activation stored on this machine and, when a matching licence code is
 * supplied, upgrades it first. It then publishes the resulting activation state, reports progress
 * and refreshes activations, whether the check succeeds or fails. A second method walks a set of
 * athlete ids, loads each athlete's test-sync token store, adds the cached sync token when it has
 * a positive value and saves the store. Both methods catch every exception and return it inside a
 * failed ClientResult instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Core;
using ELTENOR.Evaluation;
using ELTENOR.ImportExport;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;
using Serilog;

namespace ELTENOR.Client {
	public partial class ClientService : BaseService, IClientService, IClientControl, IClientStatus,
		INotifyPropertyChanged, IClientPermission, IClientAccess, IClientRegister, IDisposable {
		private async Task<ClientResult> _outerConnectLicence(IClientContext context,
			IClientProvider provider,
			IProgressUpdater parentOuter,
			IProgressUpdater updater,
			ClientLocation location) {
			using var outerConnectLicence = CreateLauncher("_outerConnectLicence");
			using var outerUpdater = parentOuter.Snapshot(1);
			Protector localControl = null;
			string systemId = null;
			string fingerPrint = null;
			Activation activation = null;
			ClientResult result;
			try {
				// try update locally from whatever is stored on the computer
				IDataProtector protector = (provider == null ? (IDataProtector) new RegistryProtector() : new ClientDataProtector(provider));
				localControl = new Protector(protector);
				// Failures while reading the system id, fingerprint or activation are held back so
				// that a supplied licence code can still be applied below; they are rethrown only
				// when no upgrade happens.
				Exception ex = null;
				try {
					systemId = await localControl.GetSystemIdCodeAsync(2).ConfigureAwait(false);
					fingerPrint = await localControl.GetFingerPrintAsync(2).ConfigureAwait(false);
					activation = await localControl.UpdateActivationStatusAsync().ConfigureAwait(false);
				} catch (Exception e) {
					ex = e;
				}

				// The upgrade runs only when the supplied licence key equals this machine's system
				// id and the stored code differs from it. A null activation counts as an empty
				// code, so any non-empty supplied code triggers the upgrade.
				if (location != null && provider != null && location.IsLicenceSupplied &&
					location.LicenceKey == systemId &&
					(activation?.Code ?? "") != location.LicenceCode) {
					// we need to upgrade the activation
					await localControl.SetActivationCodeAsync(location.LicenceCode).ConfigureAwait(false);
					activation = await localControl.UpdateActivationStatusAsync().ConfigureAwait(false);
				} else if (ex != null) {
					throw new ClientException("Failed to build activation key", ex);
				}

				if (!localControl.IsActivated) {
					throw new ClientException("Not activated");
				}

				var daysToExpiry = localControl.DaysToExpiry;
				var flags = localControl.Flags;
				// The same activation data is published locally and then tested by the provider. A
				// failed test throws into the catch, which republishes the data as not activated.
				_setCurrentActivation(new ActivationUpdate(isChecked: true, isActivated: true,
					daysToExpiry: daysToExpiry,
					flags: flags,
					key: systemId, keyInfo: fingerPrint,
					activation: activation));
				if (provider != null) {
					(await provider.TestActivationAsync(new ActivationUpdate(isChecked: true, isActivated: true,
						daysToExpiry: daysToExpiry,
						flags: flags,
						key: systemId, keyInfo: fingerPrint,
						activation: activation)).ConfigureAwait(false)).ThrowIfError();
				}

				// Thirty-one days or fewer gives a warning instead of success. The suffix makes 1
				// read "1 day" and 5 read "5 days".
				if (daysToExpiry <= 31) {
					outerUpdater.Warning(string.Format("Activation has only {0} day{1} left before expiry",
						daysToExpiry, daysToExpiry == 1 ? "" : "s"), 1);
				} else {
					outerUpdater.Success(string.Format("Activation ok ({0} day{1} before expiry)", daysToExpiry,
						daysToExpiry == 1 ? "" : "s"), 1);
				}

				await _updateActivations(context: context, provider: provider, outer: outerUpdater, updater: updater).ConfigureAwait(false);
				result = LorreTra.ClientModel.ClientResult.Ok;
			} catch (Exception ex) {
				ClientService.Trace.TraceExceptionFullMessage(ex);
				// If publishing the failed state throws, that second exception replaces the first
				// in the progress report and the result.
				try {
					_setCurrentActivation(new ActivationUpdate(isChecked: true, isActivated: false,
						daysToExpiry: localControl?.DaysToExpiry ?? 0,
						flags: localControl?.Flags ?? 0,
						key: systemId, keyInfo: fingerPrint,
						activation: activation));
				} catch (Exception ex2) {
					ex = ex2;
				}

				// Activations are still refreshed after a failure, before the exception is
				// reported.
				await _updateActivations(context: context, provider: provider, outer: outerUpdater, updater: updater).ConfigureAwait(false);
				outerUpdater.Exception("Failed activation", ex);
				result = new LorreTra.ClientModel.ClientResult(ex);
			}

			return result;
		}


		private async Task<ClientResult> _saveTestSyncAthleteTokens(IClientProvider localProvider,
			IEnumerable<EntityId> athleteIds) {
			using var outer = CreateLauncher("_saveTestSyncAthleteTokens");
			using var updater = CreateLocalUpdater(0);
			try {
				foreach (var athleteId in athleteIds) {
					// A missing token store stops the loop with a failed result. Stores already
					// saved for earlier athletes stay saved.
					string tokensName = ClientService._getTestSyncAthleteTokensName(athleteId);
					var cacheTokens = (await _ensureTokens(localProvider, updater, tokensName, false).ConfigureAwait(false)).Item1;
					var tokens = cacheTokens?.Tokens;
					if (tokens == null) {
						throw new ClientException(string.Format("Cannot find test sync tokens for {0}", athleteId));
					}

					var token = _testSyncTokenCache.GetSyncToken(athleteId);
					// A null token or one whose value is zero is skipped, and nothing is saved for
					// that athlete.
					if (token != null && token.ULongValue > 0) {
						(tokens.Holder ?? (tokens.Holder = new TokenHolder())).AddToken(token);
						await _saveTokens(localProvider, updater, cacheTokens, tokensName, false, false).ConfigureAwait(false);
						if (ClientTrace.IsTraceSync) {
							ClientService.Trace.TraceVerbose("Saved test sync token - " + tokens.InfoName);
						}
					}
				}

				return LorreTra.ClientModel.ClientResult.Ok;
			}

			catch (Exception ex) {
				// The error is traced only when sync tracing is on, but it is always returned in
				// the result.
				if (ClientTrace.IsTraceSync) {
					ClientService.Trace.TraceError("Failed to save test sync tokens - " + ex.Message);
				}

				return new LorreTra.ClientModel.ClientResult(ex);
			}
		}
	}
}
