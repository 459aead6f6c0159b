/*
 * Finds files or directories on the local machine or on a remote Windows target that match an OVAL
 * file object, and turns each match into result items through caller-supplied delegates. Search
 * reads either the filepath entity, or the path and optional filename entities, along with the
 * behaviors. From these it picks up or down recursion and the 32- or 64-bit view. It then either
 * walks a directory tree filtered by a pattern or starts from one exact directory. Directories and
 * files are reached through IDirectoryInfo and IFileInfo. The local versions here map between the
 * path the caller sees and the physical path through the file system redirector, while the remote
 * versions are created by reflection from the target's remoting assembly. Search overwrites
 * per-search fields such as the object id, view and depth on each call, and the recursive helpers
 * read them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using NLog;
using Scap.Bridge;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Comparers;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Targets;
using Path = System.IO.Path;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using FileVersionInfo = System.Diagnostics.FileVersionInfo;
using CompareOptions = Scap.Bridge.Oval.Comparers.CompareOptions;

namespace Scap.Probes.Collection.Files
{
	/// <summary>
	/// Search files
	/// </summary>
	internal sealed class FileSearcher
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		public readonly Comparer Comparator = ComparerProvider.Instance[DatatypeEnumeration.Version];
		private readonly IFileSystemRedirector _fileSystemRedirector = new FileSystemRedirector();
		/// <summary>
		/// Used to reject a constant path prefix before a directory object is built from it.
		/// </summary>
		private static readonly HashSet<char> InvalidPathChars = new HashSet<char>(Path.GetInvalidPathChars());
		/// <summary>
		/// Null when the object has no up or down recursion direction; _searchUpOrDownEnabled
		/// mirrors it for the pattern walk.
		/// </summary>
		private Searcher _searchUpOrDown;

		private bool _searchUpOrDownEnabled;
		private WindowsViewEnumeration _windowsView;
		private int _maxDepth;
		private bool _searchOnlyLocalFs;

		/// <summary>
		/// These defaults describe the local machine and stay in force until Target is assigned a
		/// remote target.
		/// </summary>
		private bool _isLocal = true;
		private bool _isTarget64BitOs = Environment.Is64BitOperatingSystem;
		private string _windowsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
		private Type _directoryInfoType;
		private Type _driveInfoType;
		private string _objectId;
		/// <summary>
		/// A one-shot flag that HandleCacheFlag consumes: only the next remote directory object
		/// created receives true.
		/// </summary>
		public bool IsWaitingForCleanCache;

		/// <summary>
		/// Builds the items for a directory itself; used when the filename entity is xsi:nil.
		/// </summary>
		public delegate List<ItemType> DirItem(string dirName, WindowsViewEnumeration windowsView);

		/// <summary>
		/// Builds the items for one matched file.
		/// </summary>
		public delegate List<ItemType> FileItems(IFileInfo file, WindowsViewEnumeration windowsView);

		/// <summary>
		/// Shared signature of SearchUp and SearchDown, so Search can store either one in
		/// _searchUpOrDown.
		/// </summary>
		private delegate IEnumerable<ItemType> Searcher(IDirectoryInfo dir, string specifiedFilename, OperationEnumeration fileOperation, int depth, bool isNameNil, CancellationToken ct);

		private WinTarget _target;

		public WinTarget Target
		{
			get { return _target; }
			// Null means local. Assigning the same value returns early, so repeated assignments
			// make no WMI calls for the remote bitness and Windows directory.
			set
			{
				if (_target == value)
					return;

				_target = value;
				_isLocal = _target == null;
				_isTarget64BitOs = _isLocal ? Environment.Is64BitOperatingSystem : WmiAssistant.IsRemoteOs64Bit(_target);
				_windowsDirectory = _isLocal ? Environment.GetFolderPath(Environment.SpecialFolder.Windows) : WmiAssistant.GetWindowsDirectory(_target);
			}
		}

		public string ItemName { get; set; }

		public DirItem CreateDirItem { get; set; }
		public FileItems CreateFileItems { get; set; }

		public List<ItemType> Search(ResolvedObject resolvedObj, CancellationToken ct)
		{
			// These fields persist between calls, so each search resets them before reading the
			// new object's behaviors.
			_objectId = resolvedObj.Id;
			_searchOnlyLocalFs = false;
			_searchUpOrDown = null;
			_searchUpOrDownEnabled = false;
			var isNameNil = false;

			// For remote targets, the concrete types implementing the interfaces are looked up in
			// the remoting assembly and later created with Activator.
			if (!_isLocal)
			{
				_directoryInfoType = Target.RemotingAssembly.GetFirstTypeByInterface(typeof(IDirectoryInfo));
				_driveInfoType = Target.RemotingAssembly.GetFirstTypeByInterface(typeof(IDriveInfo));
			}

			var filepathEntity = resolvedObj.Entities.Element("filepath");
			var dirEntity = resolvedObj.Entities.Element("path");
			var fileEntity = resolvedObj.Entities.Element("filename");

			// Valid shapes are exactly filepath alone, or path with an optional filename.
			if (filepathEntity == null && dirEntity == null)
				throw new Exception("Object should have \"path\" and \"filename\" or \"filepath\" entities!");

			if (filepathEntity != null)
			{
				if (dirEntity != null || fileEntity != null)
					throw new Exception("Object should not have \"filepath\" together with \"path\" and \"filename\" entities!");
			}

			if (resolvedObj.Behaviors != null)
			{
				// A MaxDepth of -1 means unlimited. It becomes int.MaxValue, which SearchUp and
				// SearchDown count down from.
				_maxDepth = resolvedObj.Behaviors.MaxDepth != -1 ? resolvedObj.Behaviors.MaxDepth : int.MaxValue;

				if (resolvedObj.Behaviors.RecurseDirection == RecurseDirectionEnumeration.Up)
				{
					_searchUpOrDownEnabled = true;
					_searchUpOrDown = SearchUp;
				}
				else if (resolvedObj.Behaviors.RecurseDirection == RecurseDirectionEnumeration.Down)
				{
					_searchUpOrDownEnabled = true;
					_searchUpOrDown = SearchDown;
				}

				// Local recursion only affects the all-drives scan, where network drives are
				// dropped.
				if (resolvedObj.Behaviors.RecurseFileSystem == RecurseFileSystemEnumeration.Local)
					_searchOnlyLocalFs = true;
			}

			var byFilepath = filepathEntity != null;

			string dir;
			OperationEnumeration dirOperation;
			var filename = string.Empty;
			var filenameOperation = OperationEnumeration.CaseInsensitiveEquals;

			if (byFilepath)
			{
				if (string.IsNullOrEmpty(filepathEntity.Value))
					return new List<ItemType>();

				dirOperation = filepathEntity.Operation;

				// Only equality operations split the value. For example, "C:\Windows\notepad.exe"
				// becomes dir "C:\Windows" and filename "notepad.exe" with the same operation.
				// Otherwise the whole value stays in dir and filename stays empty.
				if (filepathEntity.Operation == OperationEnumeration.Equals || filepathEntity.Operation == OperationEnumeration.CaseInsensitiveEquals)
				{
					dir = Path.GetDirectoryName(filepathEntity.Value);
					filename = Path.GetFileName(filepathEntity.Value);
					filenameOperation = filepathEntity.Operation;
				}
				else
				{
					dir = filepathEntity.Value;
				}
			}

			else
			{
				if (string.IsNullOrEmpty(dirEntity.Value))
					return new List<ItemType>();

				dir = dirEntity.Value;
				dirOperation = dirEntity.Operation;

				if (fileEntity != null)
				{
					filename = fileEntity.Value;
					filenameOperation = fileEntity.Operation;

					// With a nil filename, the object targets the directories themselves, so
					// CreateDirItem is used instead of file matching.
					isNameNil = fileEntity.XsiNil;
				}
			}

			// The x64 view is used only on a 64-bit target whose behaviors are absent or ask for
			// x64. A 32-bit target always gets x32, even if x64 is requested.
			_windowsView = _isTarget64BitOs && (resolvedObj.Behaviors == null || resolvedObj.Behaviors.WindowsView == WindowsViewEnumeration.x64) ? WindowsViewEnumeration.x64 : WindowsViewEnumeration.x32;
			var items = new List<ItemType>();
			var fileSystemView = _windowsView == WindowsViewEnumeration.x64 ? FileSystemView.FileSystem64 : FileSystemView.FileSystem32;

			if (dirOperation == OperationEnumeration.PatternMatch)
			{
				// The predicate accepts strings longer than two characters that start with a
				// letter followed by the volume separator, such as "C:\x".
				var regex = RegexPath.Parse(dir, pattern => pattern.Length > 2 && char.IsLetter(pattern[0]) && pattern[1] == Path.VolumeSeparatorChar);

				items.AddRange(SearchPatternMatch(byFilepath, regex, filename, fileSystemView, filenameOperation, isNameNil, ct));
			}
			else
			{
				// The remote constructor receives the same arguments as the local one, plus the
				// target first and the one-shot cache flag last.
				var dirInfo = _isLocal ? new LocalDirectoryInfo(dir, fileSystemView, _fileSystemRedirector, _windowsDirectory, _isTarget64BitOs) : (IDirectoryInfo)Activator.CreateInstance(_directoryInfoType, Target, dir, fileSystemView, _fileSystemRedirector, _windowsDirectory, _isTarget64BitOs, HandleCacheFlag());

				if (!dirInfo.Exists)
					return items;

				// Recursion starts at the directory itself with the full _maxDepth.
				if (_searchUpOrDown != null)
					items.AddRange(_searchUpOrDown(dirInfo, filename, filenameOperation, _maxDepth, isNameNil, ct));
				else
					items.AddRange(isNameNil ? CreateDirItem(dir, _windowsView) : ProcessFiles(dirInfo, filename, filenameOperation, ct));
			}

			return items;
		}

		/// <summary>
		/// Returns true once after IsWaitingForCleanCache is set, then clears the flag, so later
		/// remote directory objects get false.
		/// </summary>
		private bool HandleCacheFlag()
		{
			if (!IsWaitingForCleanCache)
				return false;

			IsWaitingForCleanCache = false;
			return true;
		}

		/// <summary>
		/// Walks either from the deepest fully known folder of the pattern's constant prefix or,
		/// when there is none, from every ready drive.
		/// </summary>
		private IEnumerable<ItemType> SearchPatternMatch(bool byFilepath, RegexPath regexPath, string filename, FileSystemView fileSystemView, OperationEnumeration filenameOperation, bool isNameNil, CancellationToken ct)
		{
			// The last backslash in the constant prefix, so the search starts from the deepest folder
			// that is fully known. For a constant "C:\Windows\Sys" it starts at "C:\Windows".
			var lastBackslashIndex = !string.IsNullOrEmpty(regexPath.Constant) ? regexPath.Constant.LastIndexOf("\\", StringComparison.Ordinal) : -1;
			var items = new List<ItemType>();

			// An index of -1 or 0 gives no usable folder, so the code falls through to the
			// all-drives scan. For a constant "C:\x", the index is 2, constPath is "C:", and it
			// becomes "C:\".
			if (lastBackslashIndex > 0)
			{
				var constPath = regexPath.Constant.Substring(0, lastBackslashIndex);
				// A bare drive ("C:") names that drive's current folder, so its root keeps the backslash.
				if (constPath.Length == 2 && constPath[1] == Path.VolumeSeparatorChar)
					constPath += "\\";

				if (constPath.Intersect(InvalidPathChars).Any())
					throw new Exception("SearchPatternMatch error. Invalid path \"" + constPath + "\"!");

				var dirInfo = _isLocal ? new LocalDirectoryInfo(constPath, fileSystemView, _fileSystemRedirector, _windowsDirectory, _isTarget64BitOs) : (IDirectoryInfo)Activator.CreateInstance(_directoryInfoType, Target, constPath, fileSystemView, _fileSystemRedirector, _windowsDirectory, _isTarget64BitOs, HandleCacheFlag());

				if (!dirInfo.Exists)
					return new List<ItemType>();

				try
				{
					// Cancellation is rethrown. Any other failure in this walk is logged and
					// yields an empty list for the whole object.
					return RecursePatternSearch(byFilepath, dirInfo, regexPath, filename, filenameOperation, isNameNil, ct);
				}
				catch (OperationCanceledException)
				{
					throw;
				}
				catch (Exception ex)
				{
					Logger.Warn(ex, "\"{0}\": SearchPatternMatch error. Target: \"{1}\"; Pattern: \"{2}\"; Path Constant: \"{3}\", Filename: \"{4}\", Operation \"{5}\".", _objectId, Target == null ? "Local" : Target.Address, regexPath.Pattern, regexPath.Constant, filename, filenameOperation);
					return new List<ItemType>();
				}
			}

			// Per-drive failures are not caught here. Only errors under a drive's subdirectories
			// are caught inside RecursePatternSearch.
			var driveInfo = _isLocal ? new LocalDriveInfo() : (IDriveInfo)Activator.CreateInstance(_driveInfoType, Target);
			Logger.Warn("Starting recursive search all drivers for object {0}", _objectId);
			foreach (var readyDriveName in driveInfo.GetReadyDriveNames(_searchOnlyLocalFs))
			{
				ct.ThrowIfCancellationRequested();
				var dir = _isLocal ? new LocalDirectoryInfo(readyDriveName, fileSystemView, _fileSystemRedirector, _windowsDirectory, _isTarget64BitOs) : (IDirectoryInfo)Activator.CreateInstance(_directoryInfoType, Target, readyDriveName, fileSystemView, _fileSystemRedirector, _windowsDirectory, _isTarget64BitOs, HandleCacheFlag());

				items.AddRange(RecursePatternSearch(byFilepath, dir, regexPath, filename, filenameOperation, isNameNil, ct));
			}
			return items;
		}

		/// <summary>
		/// Depth-first walk. In path mode each directory's view path is matched against the
		/// pattern; in filepath mode each file's view path is.
		/// </summary>
		private IEnumerable<ItemType> RecursePatternSearch(bool byFilepath, IDirectoryInfo dir, RegexPath regexPath,
			string filename, OperationEnumeration fileOperation, bool isNameNil, CancellationToken ct)
		{
			ct.ThrowIfCancellationRequested();
			var items = new List<ItemType>();

			if (!byFilepath)
			{
				// The directory itself is tested, so a matching folder still has its files
				// filtered by filename and fileOperation.
				if (Comparator.Compare(OperationEnumeration.PatternMatch, dir.FullName, regexPath.Pattern, new CompareOptions { IgnoreCase = true }))
				{
					// The up or down search starts with this folder, so it is not processed twice.
					if (!_searchUpOrDownEnabled)
						items.AddRange(isNameNil ? CreateDirItem(dir.FullName, _windowsView) : ProcessFiles(dir, filename, fileOperation, ct));
					else
						items.AddRange(_searchUpOrDown(dir, filename, fileOperation, _maxDepth, isNameNil, ct));
				}
			}
			else
				items.AddRange(ProcessFiles(dir, regexPath.Pattern, ct));

			// GetDirectories runs outside the try, so an unreadable directory throws to its
			// caller's loop, which logs it and skips that branch. When a constant exists, only
			// subfolders whose path starts with it are entered, e.g. from "C:\Windows" with
			// constant "C:\Windows\Sys", "C:\Windows\System32" is entered but "C:\Windows\Temp" is
			// not.
			foreach (var subDir in dir.GetDirectories())
			{
				try
				{
					if (!string.IsNullOrEmpty(regexPath.Constant))
					{
						if (subDir.FullName.StartsWith(regexPath.Constant, StringComparison.OrdinalIgnoreCase))
							items.AddRange(RecursePatternSearch(byFilepath, subDir, regexPath, filename, fileOperation, isNameNil, ct));
					}
					else
						items.AddRange(RecursePatternSearch(byFilepath, subDir, regexPath, filename, fileOperation, isNameNil, ct));
				}
				catch (OperationCanceledException)
				{
					throw;
				}
				catch (Exception ex)
				{
					Logger.Error(ex, "An error occured during recurse file search! CurrentDir: \"{0}\", SpecifiedDir: \"{1}\", SpecifiedFile: \"{2}\". ObjectId: \"{3}\".", subDir.FullName, regexPath.Pattern, filename, _objectId);
				}
			}
			return items;
		}

		/// <summary>
		/// Processes dir and then each parent, covering depth + 1 levels and stopping early at the
		/// root, where Parent is null. For example, depth 1 from "C:\a\b" visits "C:\a\b" and
		/// "C:\a".
		/// </summary>
		private List<ItemType> SearchUp(IDirectoryInfo dir, string specifiedFilename, OperationEnumeration fileOperation, int depth, bool isNameNil, CancellationToken ct)
		{
			var items = new List<ItemType>();

			for (; depth >= 0 && dir != null; dir = dir.Parent, depth--)
			{
				ct.ThrowIfCancellationRequested();
				items.AddRange(isNameNil ? CreateDirItem(dir.FullName, _windowsView) : ProcessFiles(dir, specifiedFilename, fileOperation, ct));
			}
			return items;
		}

		/// <summary>
		/// Processes dir, then recurses into children with depth - 1. Depth 0 yields only dir;
		/// depth 1 adds its direct children. A failing subtree is logged and skipped, while
		/// cancellation is rethrown.
		/// </summary>
		private IEnumerable<ItemType> SearchDown(IDirectoryInfo dir, string specifiedFilename, OperationEnumeration fileOperation, int depth, bool isNameNil, CancellationToken ct)
		{
			ct.ThrowIfCancellationRequested();
			var items = new List<ItemType>();
			items.AddRange(isNameNil ? CreateDirItem(dir.FullName, _windowsView) : ProcessFiles(dir, specifiedFilename, fileOperation, ct));

			if (depth <= 0)
				return items;

			foreach (var subDir in dir.GetDirectories())
			{
				try
				{
					items.AddRange(SearchDown(subDir, specifiedFilename, fileOperation, depth - 1, isNameNil, ct));
				}
				catch (OperationCanceledException)
				{
					throw;
				}
				catch (Exception ex)
				{
					Logger.Error(ex, _objectId + ": An error occured during down file search!");
				}
			}
			return items;
		}

		private IEnumerable<ItemType> ProcessFiles(IDirectoryInfo dir, string specifiedFilename, OperationEnumeration fileOperation, CancellationToken ct)
		{
			var items = new List<ItemType>();
			// Equality operations hand the name to the directory's own search-pattern enumeration.
			// Other operations enumerate every file and compare names, ignoring case.
			var files = fileOperation == OperationEnumeration.Equals || fileOperation == OperationEnumeration.CaseInsensitiveEquals
				? dir.EnumerateFiles(specifiedFilename)
				: dir.EnumerateFiles().Where(file => Comparator.Compare(fileOperation, file.Name, specifiedFilename, new CompareOptions { IgnoreCase = true }));

			foreach (var file in files)
			{
				ct.ThrowIfCancellationRequested();
				items.AddRange(CreateFileItems(file, _windowsView));
			}
			return items;
		}

		/// <summary>
		/// Used in filepath mode: each file's full view path, not just its name, is matched against
		/// the whole pattern.
		/// </summary>
		private IEnumerable<ItemType> ProcessFiles(IDirectoryInfo dir, string pattern, CancellationToken ct)
		{
			var items = new List<ItemType>();
			var files = dir.EnumerateFiles().Where(file => Comparator.Compare(OperationEnumeration.PatternMatch, file.FullName, pattern, new CompareOptions { IgnoreCase = true }));

			foreach (var file in files)
			{
				ct.ThrowIfCancellationRequested();
				items.AddRange(CreateFileItems(file, _windowsView));
			}
			return items;
		}
	}

	/// <summary>
	/// Wraps a physical DirectoryInfo. FullName is the path in the requested view, while _dir
	/// points at the redirected physical location.
	/// </summary>
	internal class LocalDirectoryInfo : IDirectoryInfo
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private readonly IFileSystemRedirector _fileSystemRedirector;
		private readonly string _windowsDirectory;
		private readonly bool _is64BitTarget;
		private readonly DirectoryInfo _dir;

		public LocalDirectoryInfo(string path, FileSystemView fileSystemView, IFileSystemRedirector fileSystemRedirector, string windowsDirectory, bool is64BitTarget)
		{
			_fileSystemRedirector = fileSystemRedirector;
			_windowsDirectory = windowsDirectory;
			_is64BitTarget = is64BitTarget;

			// Redirection is applied only for a 64-bit target; otherwise the view path is used as
			// the physical path.
			var physicalPath = _is64BitTarget ? fileSystemRedirector.RedirectPath(path, fileSystemView, _windowsDirectory, Environment.Is64BitProcess) : path;
			_dir = new DirectoryInfo(physicalPath);
			FullName = path;
			View = fileSystemView;
		}

		private LocalDirectoryInfo(DirectoryInfo dirInfo, bool isDirectoryRedirected, FileSystemView fileSystemView, IFileSystemRedirector fileSystemRedirector, string windowsDirectory, bool is64BitTarget)
		{
			_fileSystemRedirector = fileSystemRedirector;
			_windowsDirectory = windowsDirectory;
			_is64BitTarget = is64BitTarget;
			_dir = dirInfo;
			// Children and parents come in as physical DirectoryInfo objects. When the directory
			// they were reached from was redirected, the physical name is mapped back to the view
			// with DirectPath. The single & evaluates both operands but gives the same result as
			// &&.
			FullName = _is64BitTarget & isDirectoryRedirected ? _fileSystemRedirector.DirectPath(dirInfo.FullName, fileSystemView, _windowsDirectory, Environment.Is64BitProcess) : dirInfo.FullName;
			View = fileSystemView;
		}

		public string FullName { get; }

		/// <summary>
		/// Checks the physical location, not the view path.
		/// </summary>
		public bool Exists => _dir.Exists;
		public FileSystemView View { get; }

		public IDirectoryInfo Parent
		{
			// Returns null at a drive root, which ends SearchUp.
			get { return _dir.Parent == null ? null : new LocalDirectoryInfo(_dir.Parent, IsDirectoryRedirected, View, _fileSystemRedirector, _windowsDirectory, _is64BitTarget); }
		}

		/// <summary>
		/// True when the view path and the physical path differ, ignoring case. It is recomputed on
		/// each access and passed to children so they map their names back too.
		/// </summary>
		private bool IsDirectoryRedirected => !string.Equals(FullName, _dir.FullName, StringComparison.OrdinalIgnoreCase);

		/// <summary>
		/// Materialized into an array, so an enumeration error is thrown here rather than later
		/// during the caller's loop.
		/// </summary>
		public IDirectoryInfo[] GetDirectories()
		{
			return _dir.EnumerateDirectories()
				.Select(dirInfo => new LocalDirectoryInfo(dirInfo, IsDirectoryRedirected, View, _fileSystemRedirector, _windowsDirectory, _is64BitTarget))
				.Cast<IDirectoryInfo>()
				.ToArray();
		}

		/// <summary>
		/// A failure wrapping a single file is logged and that file is skipped. An error from
		/// enumerating the physical directory itself propagates to the caller.
		/// </summary>
		public IEnumerable<IFileInfo> EnumerateFiles()
		{
			var localFileInfos = new List<IFileInfo>();

			foreach (var file in Directory.EnumerateFiles(_dir.FullName))
			{
				try
				{
					localFileInfos.Add(new LocalFileInfo(file, IsDirectoryRedirected, View, _fileSystemRedirector, _windowsDirectory, _is64BitTarget));
				}
				catch (Exception ex)
				{
					Logger.Error(ex, "An error occured during file enumeration. File: " + file);
				}
			}
			return localFileInfos;
		}

		/// <summary>
		/// The pattern follows Directory.EnumerateFiles rules, where * and ? act as wildcards.
		/// </summary>
		public IEnumerable<IFileInfo> EnumerateFiles(string searchPattern)
		{
			var localFileInfos = new List<IFileInfo>();

			foreach (var file in Directory.EnumerateFiles(_dir.FullName, searchPattern))
			{
				try
				{
					localFileInfos.Add(new LocalFileInfo(file, IsDirectoryRedirected, View, _fileSystemRedirector, _windowsDirectory, _is64BitTarget));
				}
				catch (Exception ex)
				{
					Logger.Error(ex, "An error occured during file enumeration. File: " + file);
				}
			}
			return localFileInfos;
		}

		/// <summary>
		/// Returns the physical path, unlike FullName.
		/// </summary>
		public override string ToString() => _dir.FullName;
	}

	/// <summary>
	/// File data is read from the physical path, while FullName, DirectoryName and Name carry the
	/// view path.
	/// </summary>
	internal class LocalFileInfo : IFileInfo
	{
		private readonly FileInfo _file;
		/// <summary>
		/// Filled on the first version-related property read and reused afterwards.
		/// </summary>
		private FileVersionInfo _fileVersion;

		//just a wrapper for native methods
		[System.Runtime.InteropServices.DllImport("Imagehlp.dll", EntryPoint = "MapFileAndCheckSum", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		private static extern uint MapFileAndCheckSum(string filename, out uint headerSum, out uint checkSum);

		public LocalFileInfo(string path, bool isPathRedirected, FileSystemView fileSystemView, IFileSystemRedirector fileSystemRedirector, string windowsDirectory, bool is64BitTarget, bool getAllPropertiesAtOnce = false)
		{
			_file = new FileInfo(path);
			var viewPath = is64BitTarget & isPathRedirected ? fileSystemRedirector.DirectPath(path, fileSystemView, windowsDirectory, Environment.Is64BitProcess) : path;
			View = fileSystemView;
			FullName = viewPath;
			DirectoryName = Path.GetDirectoryName(viewPath);
			Name = Path.GetFileName(viewPath);

			// When requested, version info is loaded up front instead of on first use.
			if (getAllPropertiesAtOnce)
				GetFvInfo();
		}

		public string FullName { get; }

		public string DirectoryName { get; }

		public string Name { get; }
		public FileSystemView View { get; }

		public long Length => _file.Length;

		/// <summary>
		/// Setters write the timestamp to the file on disk.
		/// </summary>
		public DateTime LastAccessTime
		{
			get { return _file.LastAccessTime; }
			set { _file.LastAccessTime = value; }
		}

		public DateTime CreationTime
		{
			get { return _file.CreationTime; }
			set { _file.CreationTime = value; }
		}

		public DateTime LastWriteTime

		{
			get { return _file.LastWriteTime; }
			set { _file.LastWriteTime = value; }
		}

		/// <summary>
		/// Reads the owner SID from the file's access control and translates it to an account name.
		/// Translate throws when the SID cannot be mapped.
		/// </summary>
		public string Owner => File.GetAccessControl(_file.FullName).GetOwner(typeof(System.Security.Principal.SecurityIdentifier)).Translate(typeof(System.Security.Principal.NTAccount)).ToString();

		public string MsChecksum
		{
			get
			{
				uint headerSum;
				uint checkSum;
				// Any code but CHECKSUM_SUCCESS (0) means the file could not be opened or mapped.
				var status = MapFileAndCheckSum(_file.FullName, out headerSum, out checkSum);
				if (status != 0)
					throw new IOException("MapFileAndCheckSum failed with code " + status + " for \"" + _file.FullName + "\".");
				// Invariant culture keeps the checksum a plain decimal string.
				return checkSum.ToString(CultureInfo.InvariantCulture);
			}
		}

		public string CompanyName => GetFvInfo().CompanyName;

		public string InternalName => GetFvInfo().InternalName;

		public string Language => GetFvInfo().Language;

		public string OriginalFilename => GetFvInfo().OriginalFilename;

		public string ProductName => GetFvInfo().ProductName;

		/// <summary>
		/// Built from the four numeric parts, e.g. 10, 0, 19041, 1 gives "10.0.19041.1", rather
		/// than from the free-text version string.
		/// </summary>
		public string ProductVersion => GetProductVersionFromVersionInfo(GetFvInfo()).ToString();

		public string Version => GetFileVersionFromVersionInfo(GetFvInfo()).ToString();

		/// <summary>
		/// Type and DevelopmentClass are always null for local files.
		/// </summary>
		public string Type => null;


		public string DevelopmentClass => null;

		private static Version GetFileVersionFromVersionInfo(FileVersionInfo fileVersionInfo) => new Version(fileVersionInfo.FileMajorPart, fileVersionInfo.FileMinorPart, fileVersionInfo.FileBuildPart, fileVersionInfo.FilePrivatePart);

		private static Version GetProductVersionFromVersionInfo(FileVersionInfo fileVersionInfo) => new Version(fileVersionInfo.ProductMajorPart, fileVersionInfo.ProductMinorPart, fileVersionInfo.ProductBuildPart, fileVersionInfo.ProductPrivatePart);

		private FileVersionInfo GetFvInfo() => _fileVersion ?? (_fileVersion = FileVersionInfo.GetVersionInfo(_file.FullName));
	}

	internal class LocalDriveInfo : IDriveInfo
	{
		/// <summary>
		/// Lists only drives that report IsReady; names have the form "C:\". Network drives are
		/// skipped when includeOnlyLocalDisk is set.
		/// </summary>
		public string[] GetReadyDriveNames(bool includeOnlyLocalDisk)
		{
			var names = new List<string>();
			foreach (var drive in DriveInfo.GetDrives().Where(drive => drive.IsReady))
			{
				if (includeOnlyLocalDisk && drive.DriveType == DriveType.Network)
					continue;

				names.Add(drive.Name);
			}
			return names.ToArray();
		}
	}
}
