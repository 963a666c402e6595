using Jalmetec.Contracts.Models;
using Telerik.Windows.Controls.ConversationalUI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Jalmetec.App.Views
{
	public class MessageBlockHelper : DependencyObject
	{
		private const string StandardUrlRecognitionPattern = @"(?i)\b((?:https?://|www\d{0,3}[.]|[a-z0-9.\-]+[.][a-z]{2,4}/)(?:[^\s()<>]+|\(([^\s()<>]+|(\([^\s()<>]+\)))*\))+(?:\(([^\s()<>]+|(\([^\s()<>]+\)))*\)|[^\s`!()\[\]{};:'"".,<>?«»“”‘’]))";
		private const string SimpleUrlRecognitionPattern = @"(^| )([a-zA-Z0-9_]+\.)?([a-zA-Z0-9_]+)\.(com|org|net)($|[\s\p{P}])";
		private const string SimpleUrlReplacementPattern = @"$1https://$2$3.$4$5";

		private static readonly List<string> _protocols = new List<string>() { "http://", "https://", "ftp://" };
		private static readonly Color IncomingMessageUrlForeground = Color.FromRgb(212, 212, 212);
		private static readonly Color OutgoingMessageUrlForeground = Color.FromRgb(30, 140, 162);

		public static readonly DependencyProperty FormattedTextProperty = DependencyProperty.RegisterAttached("FormattedText", typeof(string),
														typeof(MessageBlockHelper), new FrameworkPropertyMetadata
														{
															BindsTwoWayByDefault = false,
															PropertyChangedCallback = (obj, e) =>
															{
																var textBlock = (TextBlock)obj;
																var txt = GetFormattedText(textBlock);
																if (txt == null)
																{
																	return;
																}

																txt = Regex.Replace(txt, SimpleUrlRecognitionPattern, SimpleUrlReplacementPattern);

																MatchCollection matches = Regex.Matches(txt, StandardUrlRecognitionPattern, RegexOptions.IgnoreCase);

																// With no match the TextBlock keeps whatever content
																// it already has, and the rewrite above is dropped.
																if (matches.Count <= 0)
																{
																	return;
																}

																textBlock.Inlines.Clear();

																int startIndex = 0;

																for (int i = 0; i < matches.Count; i++)
																{
																	Match m = matches[i];

																	var run = new Run(m.Groups[0].Value);

																	var linkUriText = m.Groups[0].Value;
																	if (!_protocols.Any(p => linkUriText.StartsWith(p)))
																	{
																		linkUriText = $"https://{linkUriText}";
																	}

																	// Assumes the TextBlock's DataContext is a
																	// TextMessage; the color depends on whether its
																	// author is the current one.
																	var foreground = ((TextMessage)textBlock.DataContext).Author.IsCurrent ? 
																		IncomingMessageUrlForeground : OutgoingMessageUrlForeground;

																	var link = new Hyperlink(run)
																	{
																		NavigateUri = new Uri(linkUriText),
																		Foreground = new SolidColorBrush(foreground)
																	};
																	link.RequestNavigate += (sender, args) =>
																	{
																		Process.Start(new ProcessStartInfo(args.Uri.AbsoluteUri))?.Dispose();
																	};

																	// Adds the plain text between the previous link's
																	// end and this match; for the example, "see " covers
																	// indices 0 to 3, then the link follows and
																	// startIndex moves to 23.
																	if (startIndex != m.Index)
																	{
																		textBlock.Inlines.Add(txt.Substring(startIndex, m.Index - startIndex));
																	}

																	textBlock.Inlines.Add(link);

																	startIndex = m.Index + m.Length;

																	// After the last match, the rest of the text
																	// follows; in the example that is " now", from index
																	// 23 of the 27-character string.
																	if (i == matches.Count - 1)
																	{
																		if (startIndex < txt.Length)
																		{
																			textBlock.Inlines.Add(txt.Substring(startIndex));
																		}
																	}
																}
															}
														});

		public static string GetFormattedText(DependencyObject obj) => (string)obj.GetValue(FormattedTextProperty);

		public static void SetFormattedText(DependencyObject obj, string value) => obj.SetValue(FormattedTextProperty, value);
	}
}
