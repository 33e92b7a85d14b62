using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using ELTENOR.Library;

namespace ELTENOR.WPFLibrary;

/// <summary>
/// Applies the current skin by reloading the application's merged dictionaries and optionally
/// re-applying window content.
/// </summary>
public static class SkinManager
{
	public static Application App
	{
		get
		{
			return _App;
		}
		set
		{
			_App = value;
			// Setting either App or Current triggers an update, but nothing happens until both are
			// set.
			Update();
		}
	}

	public static string Current
	{
		get
		{
			return _Current;
		}
		set
		{
			// Blank names are ignored, so the previous skin stays active.
			if (string.IsNullOrWhiteSpace(value))
				return;
			Trace.TraceInformation("SkinManager: Current = " + value);
			_Current = value;
			Update();
		}
	}

	/// <summary>
	/// If set to true (the default), redraw all windows with new skin.
	/// </summary>
	public static bool IsRedrawEnabled { get; set; } = true;

	public static event EventHandler Updated;

	private static Application _App;
	private static string _Current;

	#region Implementation

	private static object ExtractContent(DependencyObject parent)
	{
		if (parent == null)
			return null;
		return parent.GetValue(ContentPresenter.ContentProperty) ?? parent.GetValue(ContentControl.ContentProperty);
	}

	private static void SetContent(DependencyObject parent, object content)
	{
		if (parent is ContentPresenter presenter)
			presenter.Content = content;
		else if (parent is ContentControl control)
			control.Content = content;
	}

	private static void Update()
	{
		var app = App;
		if (app == null || string.IsNullOrWhiteSpace(Current))
			return;
		Trace.TraceInformation(string.Format("SkinManager: Updating {0} dictionaries for {1} skin", app.Resources.MergedDictionaries.Count, Current));

		// Update the Uri in each skin resource dictionary.
		foreach (ResourceDictionary resourceDictionary in app.Resources.MergedDictionaries)
		{
			bool hasSource = resourceDictionary.Source != null;
			if (hasSource)
				Trace.TraceInformation(string.Format("SkinManager: Updating {0}", resourceDictionary.Source));
			// If we can update it, then it will do the work, otherwise we have to change the source.
			if (resourceDictionary is SkinResourceDictionary skinDictionary)
			{
				// UpdateSource returns false when the URI is unchanged or definitions are still
				// arriving. Reassigning the same Source then makes the dictionary load it again.
				if (!skinDictionary.UpdateSource())
					if (hasSource)
						resourceDictionary.Source = resourceDictionary.Source;
			}
			else
			{
				if (hasSource)
					resourceDictionary.Source = resourceDictionary.Source;
			}
		}
		Trace.TraceInformation(string.Format("SkinManager: Updated {0} dictionaries for {1} skin", app.Resources.MergedDictionaries.Count, Current));

		if (IsRedrawEnabled)
		{
			// Redraw each of the application's windows.
			var windows = app.Windows.SelectObject(o => o as Window).Where(w => w != null).ToList();
			if (windows.Count > 0)
			{
				Trace.TraceInformation(string.Format("SkinManager: Redrawing {0} window{1} for {2} skin", windows.Count, (windows.Count == 1) ? "" : "s", Current));
				foreach (var window in windows)
				{
					// Find the root, which may be a chain of content dependency objects.
					DependencyObject root = window;
					// Walks down while the child itself holds content, so root ends at the deepest
					// holder whose content has no content of its own.
					while (root != null)
					{
						var child = ExtractContent(root) as DependencyObject;
						if (child == null || ExtractContent(child) == null)
							break;
						root = child;
					}
					// Save its content.
					var asContent = ExtractContent(root);
					if (asContent != null)
					{
						// Temporarily set the content to null and then back, to trigger a redraw with new stylesheets.
						SetContent(root, null);
						SetContent(root, asContent);
					}
				}
				Trace.TraceInformation(string.Format("SkinManager: Redrawn {0} window{1} for {2} skin", windows.Count, (windows.Count == 1) ? "" : "s", Current));
			}
		}

		// Raised after dictionaries and windows are updated, with a null sender, even when no
		// window was redrawn.
		Updated?.Invoke(null, EventArgs.Empty);
	}

	#endregion
}

public class SkinDefinition
{
	public string Name { get; set; }
	public Uri Uri { get; set; }
}

public class SkinResourceDictionary : ResourceDictionary
{
	public SkinResourceDictionary()
	{
		SkinDefinitions.CollectionChanged += SkinDefinitions_CollectionChanged;
	}

	public int SkinDefinitionCount { get; set; }

	public ObservableCollection<SkinDefinition> SkinDefinitions { get; } = new ObservableCollection<SkinDefinition>();

	/// <summary>
	/// Returns true only when Source was actually changed.
	/// </summary>
	public bool UpdateSource()
	{
		// If we have a known entry count, check it as we may be in the process of setting up entries.
		if (SkinDefinitionCount != 0 && SkinDefinitions.Count < SkinDefinitionCount)
			return false;

		string name = SkinManager.Current;
		var uri = SkinDefinitions.Where(d => d.Name == name).FirstOrDefault()?.Uri;
		if (uri == null)
			uri = SkinDefinitions.FirstOrDefault()?.Uri;
		if (uri == null || Source == uri)
			return false;

		if (Source == null)
			Trace.TraceInformation(string.Format("SkinResourceDictionary: Setting {0} ({1})", uri, name));
		else
			Trace.TraceInformation(string.Format("SkinResourceDictionary: Updating {0} --> {1} ({2})", Source, uri, name));
		Source = uri;
		return true;
	}

	private void SkinDefinitions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		// Each added definition retries the selection, so the dictionary gets a source while XAML
		// is still filling the list.
		UpdateSource();
	}
}
