/*
 * Licensing enumerations are grouped as nested types inside a sealed class that cannot be
 * constructed outside its assembly, so callers reach them as StruCadLicenseConstants.EnumName.
 * Each member carries an explicit number, so adding or reordering members leaves existing values
 * unchanged. Several member names recur across these enums with different numbers, so values must
 * be translated between enums by name rather than by casting the underlying integer.
 */
namespace TALLENEX.BusinessLogic.StruCad.LinkedFiles
{
  public sealed class StruCadLicenseConstants
  {
    #region CONSTRUCTORS

    /// <summary>
    /// Internal, so code outside the assembly cannot create instances; the class holds no fields,
    /// so an instance would carry no data anyway.
    /// </summary>
    internal StruCadLicenseConstants()
    {

    }

    #endregion

    #region ENUMERATIONS

    /// <summary>
    /// Internal, unlike the other nested enums, so it is visible only inside this assembly.
    /// Numbering starts at 1, so default(LTUtilityErrorCode), which is 0, matches no named member.
    /// </summary>
    internal enum LTUtilityErrorCode
    {
      InvalidActionCodeLength = 1,
      InvalidCharacterInActionCode = 2,
      InvalidDongleCodeFormat = 3,
      InvalidCharacterInDongleCode = 4,
      InvalidDongleCodeLength = 5,
      DongleError = 6,
      UnknownActionCodeType = 7,
      InvalidDongleAttached = 8,
      InvalidDongleFloatNumber = 9,
      PreV12Dongle = 10,
      DongleCellDataInvalid = 11,
      UnexpectedCellData = 12,
      InvalidPasswordData = 13,
      UnknownError = 14
    }

    /// <summary>
    /// Success is 0, so an uninitialised field or default(StruCadWebServiceResult) reads as
    /// Success. InvalidActionCodeLength here is 34, while LTUtilityErrorCode uses 1 for the same
    /// name, so casting (StruCadWebServiceResult)(int)LTUtilityErrorCode.InvalidActionCodeLength
    /// gives InvalidClientData, not InvalidActionCodeLength.
    /// </summary>
    public enum StruCadWebServiceResult
    {
      Success = 0,
      InvalidClientData = 1,
      DecryptError = 2,
      InvalidClientDataFormat = 3,
      EncryptError = 4,
      InvalidLicenseKey = 5,
      CannotGetDatabaseConnectionString = 6,
      CannotGetServerTime = 7,
      LicenseKeyDoesNotExist = 8,
      MachineIDCouldNotBeRegistered = 9,
      LicenseKeyHasBeenDeleted = 10,
      LicenseKeyRegisteredAgainstADifferentMachine = 11,
      IllegalMachineID = 12,
      ErrorGeneratingLicenseData = 13,
      InvalidSessionID = 14,
      LicenseKeyDoesNotHaveMachineID = 15,
      LicenseKeyDoesNotHaveAnyLicenses = 16,
      LicenseKeyContainsBothDongleAndMachineTiedLicenses = 17,
      ErrorProducingLicenseCode = 18,
      ErrorEncryptingXML = 19,
      LicenseMustBeAssignedToACustomer = 20,
      CustomerHasBeenDeleted = 21,
      LicenseHasNoModules = 22,
      LicenseStatusMustBeResolved = 23,
      LicenseHasUnknownConfigurationStatus = 24,
      DongleIsAlreadyPermanent = 25,
      NewExpiryIsSameAsOldOne = 26,
      InvalidMinExpiryDate = 27,
      InvalidMaxExpiryDate = 28,
      MaxActionCodeDaysExceeded = 29,
      MinActionCodeDaysExceeded = 30,
      CannotGetLicenseInformation = 31,
      ModuleIsAlreadySwitchedOn = 32,
      ModuleIsAlreadySwitchedOff = 33,
      InvalidActionCodeLength = 34,
      InvalidActionCodeData = 35,
      CannotSaveActionCodeInformation = 36,
      LicenseHasBeenModifiedError = 37,
      InvalidStruCadVersion = 38,
      InvalidLicenseID = 39,
      LicenseIDDoesNotExist = 40,
      LicenseNotActiveError = 41,
      MachineIDRegisteredOnServerBefore = 42,
      LicenseIDNotAssociatedWithThisKey = 43,
      UpdatesAvailableNotOnMaintenance = 44,
      NoUpdatesAvailable = 45,
      UnexpectedError = 46,
      LicenseIDNotAssociatedWithAKey = 47,
      LicenseAlreadyReturned = 48,
      LicenseIsCurrentlyBorrowed = 49,
      InvalidLicenseVersion = 50
    }

    public enum ScrambleMode
    {
      Address = 0,
      Value = 1
    }

    public enum ActionCodeType
    {
      Expiry = 0,
      Module = 1
    }

    public enum ExpiryActionType
    {
      NonPermanent = 0,
      Permanent = 1
    }

    /// <summary>
    /// Values run from 5 to 8 with no member at 0, so default(LegacyActionCodeTypes) and any cast
    /// integer outside 5 to 8 are unnamed; Enum.IsDefined can check an incoming value.
    /// </summary>
    public enum LegacyActionCodeTypes
    {
      ExtendExpiry = 5,
      EndExpiry = 6,
      ModuleOn = 7,
      ModuleOff = 8
    }

    /// <summary>
    /// Success is again 0, so a default value reads as success. Shared names have different numbers
    /// here than in the other enums: PreV12Dongle is 19 here but 10 in LTUtilityErrorCode, and
    /// UnexpectedError is 33 here but 46 in StruCadWebServiceResult.
    /// </summary>
    public enum LicenseCLRStoredProcResult
    {
      Success = 0,
      RegistryKeyDoesNotExist = 1,
      CannotFindLicenseFile = 2,
      CannotOpenLicenseFileForRead = 3,
      CannotOpenLicenseFileForWrite = 4,
      NoLicensesFoundInFile = 5,
      GuidEncryptionError = 6,
      CannotFindUtilityDll = 7,
      CannotFindSupportDll = 8,
      CannotFindUtilityDllSignature = 9,
      FailedToGenerateMachineID = 10,
      ErrorReadingDongle = 11,
      LicenseIsAlreadyCheckedOut = 12,
      LicenseIDNotFoundInLicenseFile = 13,
      DuplicateLicensesFoundInLicenseFile = 14,
      InvalidLicenseFile = 15,
      InvalidDongleCodeLength = 16,
      InvalidDongleCodeData = 17,
      InvalidDongleCode = 18,
      PreV12Dongle = 19,
      ErrorUpdatingDongle = 20,
      DongleNotFound = 21,
      ErrorDecryptingLicenseFile = 22,
      ErrorEncryptingLicenseFile = 23,
      ModerniseDongleError = 24,
      ActionCodeError = 25,
      ImportDateError = 26,
      CannotAccessLicenseFileforDeletion = 27,
      LicenseFileDirectoryDoesNotExist = 28,
      LicenseKeyNotFoundInLicenseFile = 29,
      LicenseFileContainsInvalidKey = 30,
      ErrorLoadingUtilityDll = 31,
      ErrorSavingXMLFile = 32,
      UnexpectedError = 33
    }

    /// <summary>
    /// Starts at 1 and has no member for 0, so default(LocalLicenseFileErrors) is an unnamed value;
    /// UnknownError at 10 is the highest member.
    /// </summary>
    public enum LocalLicenseFileErrors
    {
      CannotGetCurrentTime = 1,
      CannotGetStruCadDirectory = 2,
      CannotGenerateMachineIdentity = 3,
      LicenseFileDoesNotExist = 4,
      LicenseOwnerIsNotValid = 5,
      LicenseHasExpired = 6,
      LicenseVersionIsNotValid = 7,
      ClockHasChanged = 8,
      ModuleIsNotEnabled = 9,
      UnknownError = 10
    }

    public enum LockType
    {
      Dongle = 0,
      Machine = 1
    }

    public enum ModuleActionType
    {
      SwitchOn = 0,
      SwitchOff = 1
    }

    public enum ServerDataType
    {
      Full = 0,
      OnlyDB = 1,
      OnlyXML = 2
    }



    #endregion

  }
}
