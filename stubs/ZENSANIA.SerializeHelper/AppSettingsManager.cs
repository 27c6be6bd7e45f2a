/*
 * Stand-in for ZENSANIA.SerializeHelper's AppSettingsManager: keeps one settings object in
 * <folder>/<type name>.json, loads and saves it with System.Text.Json, keeps dated backups, and
 * saves by itself whenever anything in the object graph changes while AutoSaveEnabled is on.
 */
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZENSANIA.DataTransfer.DTO.Common;

namespace ZENSANIA.SerializeHelper.AppSettingsManager;

public enum SettingsSerializationFormat
{
    Json
}

public class AppSettingsManagerOptions<T>
{
    public bool AutoLoadEnabled { get; set; }
    public bool AutoSaveEnabled { get; set; }
    public bool BackupsEnabled { get; set; }
    public int BackupRetention { get; set; }
    public bool ObserveCollectionChanges { get; set; }
    public Func<T> CreateDefault { get; set; } = () => throw new InvalidOperationException("CreateDefault is not set.");
}

public class AppSettingsManager<T> where T : class
{
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };
    private readonly AppSettingsManagerOptions<T> _options = new();
    private readonly HashSet<object> _observed = new(ReferenceEqualityComparer.Instance);
    private readonly object _lock = new();
    private readonly string _folder;
    private readonly string _filePath;
    private T _current = null!;
    private bool _autoSaveEnabled;

    public AppSettingsManager(string folder, SettingsSerializationFormat format, Action<AppSettingsManagerOptions<T>>? options = null)
    {
        options?.Invoke(_options);
        _filePath = Path.Combine(folder, typeof(T).Name + ".json");
        _folder = Path.GetDirectoryName(Path.GetFullPath(_filePath))!;
        AutoSaveEnabled = _options.AutoSaveEnabled;
        if (_options.AutoLoadEnabled)
            Load();
    }

    public bool AutoSaveEnabled
    {
        get => _autoSaveEnabled;
        set
        {
            _autoSaveEnabled = value;
            // Objects added while auto-save was off are watched from now on.
            if (value)
                Observe();
        }
    }

    public T Current
    {
        get => _current;
        private set
        {
            _current = value;
            Observe();
        }
    }

    public OperationResult Load()
    {
        try
        {
            Current = File.Exists(_filePath)
                ? JsonSerializer.Deserialize<T>(File.ReadAllText(_filePath), JsonOptions) ?? _options.CreateDefault()
                : _options.CreateDefault();
            return new OperationResult();
        }
        catch (Exception exception)
        {
            return new OperationResult(exception);
        }
    }

    public Task<OperationResult> LoadAsync() => Task.Run(Load);

    public OperationResult Save()
    {
        try
        {
            lock (_lock)
            {
                Directory.CreateDirectory(_folder);
                if (_options.BackupsEnabled && File.Exists(_filePath))
                    Backup();

                File.WriteAllText(_filePath, JsonSerializer.Serialize(Current, JsonOptions));
            }

            return new OperationResult();
        }
        catch (Exception exception)
        {
            return new OperationResult(exception);
        }
    }

    private void Backup()
    {
        File.Copy(_filePath, $"{_filePath}.{DateTime.Now:yyyyMMdd_HHmmss_fffffff}.bak", true);
        var backups = Directory.GetFiles(_folder, Path.GetFileName(_filePath) + ".*.bak")
            .OrderDescending(StringComparer.Ordinal);
        foreach (var old in backups.Skip(Math.Max(_options.BackupRetention, 0)))
            File.Delete(old);
    }

    /// <summary>Watches every object and collection reachable from Current, [JsonIgnore] properties left out.</summary>
    private void Observe()
    {
        lock (_observed)
        {
            foreach (var item in _observed)
            {
                if (item is INotifyPropertyChanged notifier)
                    notifier.PropertyChanged -= OnPropertyChanged;
                if (item is INotifyCollectionChanged collection)
                    collection.CollectionChanged -= OnCollectionChanged;
            }

            _observed.Clear();
            Attach(_current);
        }
    }

    private void Attach(object? item)
    {
        if (item == null || item is string || item.GetType().IsValueType || !_observed.Add(item))
            return;

        if (item is INotifyPropertyChanged notifier)
            notifier.PropertyChanged += OnPropertyChanged;
        if (item is INotifyCollectionChanged collection && _options.ObserveCollectionChanges)
            collection.CollectionChanged += OnCollectionChanged;

        if (item is IEnumerable children)
        {
            foreach (var child in children)
                Attach(child);
            return;
        }

        foreach (var property in item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (property.GetIndexParameters().Length == 0 && property.GetCustomAttribute<JsonIgnoreAttribute>() == null)
                Attach(property.GetValue(item));
        }
    }

    private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e) => OnChanged();

    private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e) => OnChanged();

    private void OnChanged()
    {
        if (!AutoSaveEnabled)
            return;

        // A changed property or collection may bring in new objects, so the graph is watched anew.
        Observe();
        Save();
    }
}
