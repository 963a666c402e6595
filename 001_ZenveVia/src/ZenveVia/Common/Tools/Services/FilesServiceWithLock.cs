/*
 * Runs operations of the injected file service only while the caller's mutex is held, and releases
 * the mutex in a finally block whether the operation succeeds or fails. Every method first waits
 * up to the given timeout and returns a failed Result, without touching any file, if the mutex was
 * not acquired. Besides writing, reading and deleting, it encrypts and decrypts whole files with
 * AES. The 32-byte key is derived on each call from the encryption info string, and a random IV is
 * stored as the first 16 bytes of the encrypted file. Most errors become failed Results, but
 * CryptographicException is rethrown.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using Brinefen.Pal.Windows.IO;
using ZenveVia.Common.Tools.Services.EncryptionService;
using CSharpFunctionalExtensions;
using FileInfo = System.IO.FileInfo;
using Jalmetec.Tools;
using Serilog;

namespace ZenveVia.Common.Tools.Services
{
    /// <summary>
    /// Provides microlevel functions to access filesystem 
    /// </summary>
    public class FilesServiceWithLock : IFilesServiceWithLock
    {
        /// <summary>
        /// Length in bytes of the IV written at the start of encrypted output and read back when
        /// decrypting; it equals the AES block size of 16 bytes.
        /// </summary>
        private const int IvSize = 16;
        private readonly IFilesService _fileService;
        private readonly IEncryptionSecretManager _encryptionSecretManager;

        public FilesServiceWithLock(IFilesService fileService, IEncryptionSecretManager encryptionSecretManager)
        {
            _fileService = fileService;
            _encryptionSecretManager = encryptionSecretManager;
        }

        public Result<bool> WriteAllText(string dataFilePath, string data, Mutex mutex, TimeSpan timeout)
        {
            // Mutex ownership belongs to the calling thread, so the release in finally must happen
            // on the same thread; these methods are synchronous, which keeps that true.
            if (!mutex.WaitOne(timeout))
            {
                return Result.Failure<bool>("Failed to acquire the mutex within timeout.");
            }

            try
            {
                var result = _fileService.WriteAllText(dataFilePath, data);
                return result.IsSuccess ? Result.Success(true) : Result.Failure<bool>(result.Error);
            }
            catch (Exception ex)
            {
                return Result.Failure<bool>("Failed to write file: " + ex.Message);
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// The mutex covers only opening the file; it is released before the caller reads from the
        /// returned stream, which the caller owns and must dispose.
        /// </summary>
        public Result<Stream> OpenRead(string localPath, Mutex mutex, TimeSpan timeout)
        {
            if (!mutex.WaitOne(timeout))
            {
                return Result.Failure<Stream>("Failed to acquire the mutex within timeout.");
            }

            try
            {
                return Result.Success(_fileService.OpenRead(localPath));
            }
            catch (Exception ex)
            {
                // Unlike WriteAllText, the failure text here is the full exception, including its
                // stack trace.
                return Result.Failure<Stream>(ex.ToString());
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        public Result<bool> EncryptFileAndSave(string inputFile, string outputFile, string encryptionInfo, Mutex mutex, TimeSpan timeout)
        {
            if (!mutex.WaitOne(timeout))
            {
                return Result.Failure<bool>("Failed to acquire the mutex within timeout.");
            }

            try
            {
                using (var sourceStream = _fileService.OpenRead(inputFile))
                using (var destinationStream = _fileService.OpenWrite(outputFile, true))
                using (var aesAlg = Aes.Create())
                {
                    // OpenWrite does not truncate, so a shorter ciphertext would otherwise leave
                    // trailing bytes from a previous, longer file.
                    destinationStream.SetLength(0);
                    // The key depends on encryptionInfo, which FileCacheService builds from the
                    // .dat path, so decryption must get the same string or it derives a different
                    // key.
                    byte[] key = _encryptionSecretManager.DeriveMasterKeyFromHkdf(encryptionInfo, 32);
                    aesAlg.Key = key;
                    // A fresh random IV on each call means encrypting the same input twice gives
                    // different bytes; the IV is not secret and is stored in clear before the
                    // ciphertext.
                    aesAlg.GenerateIV();

                    // Write IV to the beginning of the destination stream
                    destinationStream.Write(aesAlg.IV, 0, IvSize);

                    // Disposing the CryptoStream flushes the final padded block into
                    // destinationStream, so the ciphertext is complete only after this using block
                    // ends.
                    using (var csEncrypt = new CryptoStream(destinationStream, aesAlg.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        // Stream data from source directly to CryptoStream
                        sourceStream.CopyTo(csEncrypt);
                    }
                }

                return Result.Success(true);
            }
            catch (CryptographicException)
            {
                // Rethrown after finally has released the mutex, so FileCacheService can catch it
                // and clear the cache.
                throw;
            }
            catch (Exception ex)
            {
                return Result.Failure<bool>($"Failed to process stream: {ex}");
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        public Result<bool> DecryptFileAndSave(string inputFile, string outputFile, string encryptionInfo, Mutex mutex, TimeSpan timeout)
        {
            if (!mutex.WaitOne(timeout))
            {
                return Result.Failure<bool>("Failed to acquire the mutex within timeout.");
            }

            try
            {
                // The output is opened and truncated before the input is decrypted, so a
                // decryption failure leaves it empty or partly written rather than with its old
                // contents.
                using (var sourceStream = _fileService.OpenRead(inputFile))
                using (var destinationStream = _fileService.OpenWrite(outputFile, true))
                {
                    destinationStream.SetLength(0); // Ensure the file is completely overwritten
                    using (var aesAlg = Aes.Create())
                    {
                        // Read IV from the beginning of the input file
                        byte[] iv = new byte[IvSize];
                        // This consumes the 16 IV bytes written by EncryptFileAndSave, so the
                        // CryptoStream starts reading at the first ciphertext byte.
                        sourceStream.Read(iv, 0, iv.Length);

                        byte[] key = _encryptionSecretManager.DeriveMasterKeyFromHkdf(encryptionInfo, 32);
                        aesAlg.Key = key;
                        aesAlg.IV = iv;

                        // With a wrong key or damaged data, the padding check usually fails during
                        // CopyTo and raises a CryptographicException, which is rethrown below.
                        using (var csDecrypt = new CryptoStream(sourceStream, aesAlg.CreateDecryptor(), CryptoStreamMode.Read))
                        {
                            // Stream data from CryptoStream directly to destination file
                            csDecrypt.CopyTo(destinationStream);
                        }
                    }

                    // Refreshing the access time of the encrypted file matters because
                    // FileCacheService.IsExpired and the retention policies age entries by last
                    // access, so each read keeps an entry alive.
                    _fileService.GetFileInfo(inputFile).LastAccessTimeUtc = DateTime.UtcNow; // Update the last access time

                    return Result.Success(true);
                }
            }
            catch (CryptographicException)
            {
                throw;
            }
            catch (Exception ex)
            {
                return Result.Failure<bool>($"Failed to process stream: {ex}");
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        public Result<bool> DeleteDirectory(string path, Mutex mutex, TimeSpan timeout)
        {
            if (!mutex.WaitOne(timeout))
            {
                return Result.Failure<bool>("Failed to acquire the mutex within timeout.");
            }

            try
            {
                // A new GUID in the name means a later move never collides with a folder left in
                // temp by an earlier one.
                var tempPath = Path.Combine(Path.GetTempPath(), "TempDelete_" + Guid.NewGuid());
                // If the delete fails, the directory is moved to temp instead, so the original
                // path ends up empty either way. When both steps fail, the move's error is returned.
                var result = _fileService.DeleteDirectory(path)
                .MapError($"Can't delete directory {path}")
                .Compensate(_ => _fileService.MoveDirectory(path, tempPath)).MapError($"Can't move directory {path} to temp directory");

                return result.IsSuccess ? Result.Success(true) : Result.Failure<bool>(result.Error);
            }
            catch (Exception ex)
            {
                return Result.Failure<bool>($"Failed to delete the folder: {ex}");
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        public Result<bool> DeleteFile(string file, Mutex mutex, TimeSpan timeout)
        {
            if (!mutex.WaitOne(timeout))
            {
                return Result.Failure<bool>("Failed to acquire the mutex within timeout.");
            }

            try
            {
                // The warning is logged here because callers such as
                // FileCacheService.DeleteFilePair ignore the returned Result.
                var deleteResult = _fileService.DeleteFile(file)
                    .TapError(_ => Log.Warning($"Failed to delete {file}"));

                if (deleteResult.IsSuccess)
                {
                    return Result.Success(true);
                }

                return Result.Failure<bool>($"Failed to delete file {file}: {deleteResult.Error}");
            }
            catch (Exception ex)
            {
                return Result.Failure<bool>($"Failed to delete file {file}: {ex}");
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }
    }
}
