/*
 * Decides whether this bridge may run by loading a license, either from a config string or from a
 * file beside the assembly, and then checking it. Each public Verify overload first hashes the
 * license library's file and compares it against a short list of accepted digests. It then calls
 * LoadFromText, which keeps the result in the shared static licenseData only when deserialization,
 * the software id and the signature all pass. Active and Allowed then test the loaded license's
 * dates, time limit and machine binding, and the outcome is mapped to a VerifyE value. Get returns
 * whatever the last load left in licenseData.
 */
using VeldaNix.LibCs;
using VeldaNix.Licenses;
using VeldaNix.PCSC.Bridge.Config;

using System;
using System.IO;
using System.Reflection;


namespace VeldaNix.PCSC.Bridge
{
    public static class License
    {
        private static readonly Logger logger = new Logger(typeof(License).FullName);

        /// <summary>
        /// Outcome of the public Verify overloads; the two ValidLicense values are split by the
        /// loaded license's IsEvaluation flag, with evaluation licenses giving ValidLicenseFree.
        /// </summary>
        public enum VerifyE
        {
            NoLicense,
            InvalidLibrary,
            InvalidLicense,
            ValidLicenseOpen,
            ValidLicenseFree
        }

        public const int OnNoLicenseStopAfterMin = 10;

        /// <summary>
        /// Used both to check loaded licenses in LoadFromText and to stamp requests built by
        /// CreateMachineLicenseRequestAsString, so the two stay tied to one value.
        /// </summary>
        private const ushort SoftwareId = 1903;

        /// <summary>
        /// Shared by every method here; null means no license has passed LoadFromText. Because it
        /// is static, the last load wins for all callers in the process.
        /// </summary>
        private static LicenseData licenseData = null;


        /// <summary>
        /// Verifie la licenes
        /// </summary>
        private static bool CheckLicenseLibrary()
        {
            logger.debug("Verifying Licence library...");

            // Hashes the file of the assembly that defines LicenseData and accepts it when the
            // result equals any of the three digests below, checked in turn; the file is hashed
            // again for each comparison until one matches.
            string fullPath = Assembly.GetAssembly(typeof(LicenseData)).Location;
            bool isOk = false;

            byte[] md5 = { 0xD1, 0xC0, 0xEC, 0x4B, 0xD6, 0xB8, 0x35, 0xC1, 0xE6, 0x1E, 0xDE, 0xCB, 0x24, 0x7E, 0x01, 0xBF };

            if (BinUtils.Equals(md5, MD5.HashFile(fullPath)))
            {
                isOk = true;
            }

            if (!isOk)
            {
                // Add some possible option
                md5 = new byte[] { 0x43, 0x66, 0x02, 0x08, 0x2C, 0x7E, 0x02, 0xB2, 0xC4, 0xC2, 0xEA, 0x43, 0x4C, 0x26, 0x77, 0x1E };

                if (BinUtils.Equals(md5, MD5.HashFile(fullPath)))
                {
                    isOk = true;
                }
            }

            if (!isOk)
            {
                // Add some possible option
                md5 = new byte[] { 0xA6, 0x14, 0x49, 0x17, 0x6C, 0xE9, 0x25, 0xFC, 0xB2, 0xBA, 0x6E, 0x8E, 0xD7, 0xA1, 0x42, 0x16 };

                if (BinUtils.Equals(md5, MD5.HashFile(fullPath)))
                {
                    isOk = true;
                }
            }

            // Only reached when none of the digests matched; the public Verify overloads turn the
            // false result into VerifyE.InvalidLibrary.
            if (!isOk)
            {
                logger.fatal("License library '{0}' is invalid", Assembly.GetAssembly(typeof(LicenseData)).Location);
            }

            return isOk;
        }


        public static LicenseData Get()
        {
            // May return null when nothing has been loaded or the last LoadFromText failed.
            return licenseData;
        }

        private static bool LoadFromText(string LicenseText)
        {
            // Replaces any earlier license before checking, so a failed load below also discards
            // the license that was loaded before it.
            licenseData = LicenseData.TryDeserializeLicense(LicenseText);
            // The null test short-circuits, so text that does not deserialize never reaches the
            // software id or signature checks.
            if ((licenseData != null) && licenseData.TryVerifySoftwareId(SoftwareId))
            {
                // Signature verification key: placeholder
                if (licenseData.TryVerifySignature(0x01, new byte[32]))
                {
                    return true;
                }
            }
            // A wrong software id or signature leaves licenseData null, so later checks see no
            // license rather than a rejected one.
            licenseData = null;
            return false;
        }


        /// <summary>
        /// Chargement du fichier de licence
        /// </summary>
        private static bool Load(string LicenseFile)
        {
            // A missing file is not an error: the caller gets false and can try another location.
            if (!File.Exists(LicenseFile))
            {
                logger.debug("File {0} not found", LicenseFile);
                return false;
            }

            if (LoadFromText(File.ReadAllText(LicenseFile)))
            {
                return true;
            }

            // A file that exists but fails LoadFromText is fatal and throws, so AutoLoad and the
            // config-based Verify do not fall back to another file.
            logger.fatal("License file '{0}' is invalid", LicenseFile);
            throw new Exception("License file is invalid");
        }


        /// <summary>
        /// Charge le license avec le path de l'application
        /// </summary>
        private static bool AutoLoad()
        {
            // ChangeExtension replaces only the final extension, so an assembly named Bridge.dll
            // gives Bridge.License.dat in the same folder.
            string FilePath = Path.ChangeExtension(Assembly.GetExecutingAssembly().Location, "License.dat");
            if (File.Exists(FilePath))
            {
                return Load(FilePath);
            }

            // Fallback with a fixed name in the assembly's folder; it is only tried when the first
            // candidate is absent, since an invalid first file makes Load throw.
            FilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "VeldaNix.PcscBridge.License.dat");
            if (File.Exists(FilePath))
            {
                return Load(FilePath);
            }

            logger.debug("No license file");
            return false;
        }

        /// <summary>
        /// Verifie si la licence est charge
        /// </summary>
        private static bool Loaded()
        {
            if (licenseData == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Verifie est ce que la le devide id est necessaire
        /// </summary>
        private static bool NeedDeviceId()
        {
            // These wrappers answer false when no license is loaded instead of dereferencing null.
            if (licenseData == null)
            {
                return false;
            }

            return licenseData.NeedDeviceId();
        }

        private static bool NeedConstant()
        {
            if (licenseData == null)
            {
                return false;
            }

            return licenseData.NeedConstant();
        }


        /// <summary>
        /// Verifie si la licence est valide
        /// </summary>
        private static bool Active(out string LicenseMessage)
        {
            if (licenseData == null)
            {
                LicenseMessage = "No license data";
                logger.fatal(LicenseMessage);
                return false;
            }

            // The date range is checked before the time limit, so a license that fails both
            // reports that it has expired.
            if (!licenseData.TryVerifyDateRange())
            {
                LicenseMessage = "The license has expired";
                logger.fatal(LicenseMessage);
                return false;
            }

            if (!licenseData.TryVerifyTimeLimit())
            {
                LicenseMessage = "The license has timed-out";
                logger.fatal(LicenseMessage);
                return false;
            }

            // On success the message is empty, not null; Verify then overwrites it through
            // Allowed.
            LicenseMessage = "";
            return true;
        }


        /// <summary>
        /// Verifie si l'accès pour la licence
        /// </summary>
        private static bool Allowed(out string LicenseMessage)
        {
            bool res = false;
            // Starts null and stays null on success, so a successful Verify hands back a null
            // message.
            LicenseMessage = null;

            if (licenseData == null)
            {
                LicenseMessage = "No license data";
            }
            else if (!licenseData.TryVerifyMachineId())
            {
                // On a machine mismatch, the license's binding type and data are logged in hex
                // next to the local machine id, so the two can be compared in the log.
                logger.info("Licence type={0}", licenseData.UsageLimitType.ToString());
                logger.info("Licence data={0}", BinConvert.ToHex(licenseData.UsageLimitData));
                logger.info("MachineID={0}", BinConvert.ToHex(LicenseMachine.ReadId()));

                LicenseMessage = "The license does not belong to this computer";
            }
            else
            {
                res = true;
            }

            if (res == false)
            {
                logger.fatal(LicenseMessage);
                return false;
            }

            return res;
        }

        /// <summary>
        /// Verifier si le license est charge bien actif et permise
        /// </summary>
        private static bool Verify(out string LicenseMessage)
        {
            // Allowed runs only when Active passed, and the out message comes from whichever check
            // failed; both checks log the failure themselves.
            if (!Active(out LicenseMessage))
            {
                return false;
            }

            if (!Allowed(out LicenseMessage))
            {
                return false;
            }

            return true;
        }

        public static string ReadMachineId()
        {
            // Hex form of the same id that CreateMachineLicenseRequestAsString embeds and that
            // Allowed compares against.
            byte[] machineId = LicenseMachine.ReadId();

            return BinConvert.ToHex(machineId);
        }

        public static string CreateMachineLicenseRequestAsString()
        {
            // Builds a request that carries this software's id and binds usage to the local
            // machine id, serialized as text by SerializeRequest.
            LicenseDataCreator licence = new LicenseDataCreator();

            licence.SetSoftwareId(SoftwareId);
            licence.SetUsageLimitType(LicenseData.UsageLimitTypeE.MachineId);
            licence.SetUsageLimitData(LicenseMachine.ReadId());

            return licence.SerializeRequest();
        }

        /// <summary>
        /// Checks a license given directly as text, ignoring config and files; failures here are
        /// logged at info level rather than error, and an empty or unparsable string gives
        /// InvalidLicense.
        /// </summary>
        public static License.VerifyE Verify(string LicenseString, out string errorMsg)
        {
            // On verifie si le fichier hash a le bon fingerprint
            if (!CheckLicenseLibrary())
            {
                errorMsg = "The fingerprint of the license Library is not in the white-list";
                return VerifyE.InvalidLibrary;
            }

            // A true result leaves licenseData set, so the classification at the end sees the
            // loaded license.
            if (LoadFromText(LicenseString))
            {
                if (Verify(out errorMsg))
                {
                    logger.debug("The license string is valid");
                }
                else
                {
                    logger.info("License string is not allowed");
                    logger.info("Message from license library: {0}", errorMsg);
                    return VerifyE.InvalidLicense;
                }
            }
            else
            {
                logger.info("License string is invalid");
                errorMsg = "Invalid license string";
                return VerifyE.InvalidLicense;
            }

            if (licenseData == null)
            {
                return VerifyE.NoLicense;
            }
            else if (licenseData.IsEvaluation)
            {
                return VerifyE.ValidLicenseFree;
            }
            else
            {
                return VerifyE.ValidLicenseOpen;
            }
        }


        /// <summary>
        /// Verifie la licence
        /// </summary>
        public static VerifyE Verify(BridgeConfig config, out string errorMsg)
        {
            // Stays null when there is neither a string nor a license file; the result then comes
            // from the final classification, which is NoLicense while licenseData is null.
            errorMsg = null;

            // On verifie si le fichier hash a le bon fingerprint
            if (!CheckLicenseLibrary())
            {
                errorMsg = "The fingerprint of the license Library is not in the white-list";
                return VerifyE.InvalidLibrary;
            }

            logger.debug("Checking the license");
            // A license string in the config takes precedence: when one is present, license files
            // are not searched, even if the string is invalid.
            if (!string.IsNullOrEmpty(config.LicenceString))
            {
                logger.debug("License string found");
                if (LoadFromText(config.LicenceString))
                {
                    if (Verify(out errorMsg))
                    {
                        logger.debug("The license string is valid");
                    }
                    else
                    {
                        logger.error("License string is not allowed");
                        logger.error("Message from license library: {0}", errorMsg);
                        return VerifyE.InvalidLicense;
                    }
                }
                else
                {
                    logger.error("License string is invalid");
                    errorMsg = "Invalid license string";
                    return VerifyE.InvalidLicense;
                }
            }
            else if (AutoLoad())
            {
                // AutoLoad returned true, so a file passed LoadFromText; an invalid file would
                // instead have thrown out of this method from Load.
                logger.debug("License file found");
                if (Verify(out errorMsg))
                {
                    logger.debug("The license file is valid");
                }
                else
                {
                    logger.error("License file is not allowed");
                    logger.error("Message from license library: {0}", errorMsg);
                    return VerifyE.InvalidLicense;
                }
            }

            // Evaluation licenses map to ValidLicenseFree and all others to ValidLicenseOpen.
            if (licenseData == null)
            {
                return VerifyE.NoLicense;
            }
            else if (licenseData.IsEvaluation)
            {
                return VerifyE.ValidLicenseFree;
            }
            else
            {
                return VerifyE.ValidLicenseOpen;
            }
        }


    }
}
