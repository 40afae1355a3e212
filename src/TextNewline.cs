/*
 * Rewrites the attached TextMesh's text every frame so that lines wrap at maxCharacterInLine.
 * BreakText turns escaped "\n" into real breaks and sends each over-long line to WordWrappedText.
 * WordWrappedText packs whitespace-separated words greedily and calls HyphenizeWord to cut words
 * that cannot fit, or long words when hyphens are on. Each candidate cut is checked by
 * IsHyphenAllowed, and the output is capped at maxLines.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class TextNewline : MonoBehaviour {
	private static char[] vocals = { 'a','e','i','o','u','ä','ü','ö' };
	/// <summary>
	/// These lists mark preferred cut points in HyphenizeWord and letter runs that a cut may not
	/// split in IsHyphenAllowed.
	/// </summary>
	private static string[] knownPrefixes = { "an", "un", "um", "in", "me", "wo", "be", "ba", "su", "ab", "er", "em", "en", "fe", "per", "pro", "her","bre","mus", "vor","ver","ent"};
	private static string[] knownSuffixes = { "en", "rt", "gs", "hn", "der", "ter", "ung", "ing", "lich","mus", "ngs", "tum", "nen", "chen" };
	private static string[] connections = { "ch","ph", "ck","pf", "br", "pl", "tr", "st", "gr", "sch" };
	private static char[] seperators = {'-'};
	
	public int minWordLength = 6;
	public int shortestSyllable = 2;
	
	/// <summary>
	/// Zero or less leaves the wrapped line count uncapped.
	/// </summary>
	public int maxLines;
	
	public bool autoWordWrap;
	public int maxCharacterInLine;
	
	public bool useHyphens;
	public bool forceMaxLineHypens;
		
	TextMesh textMesh;
	void Start() {
		textMesh = GetComponent<TextMesh>();
	}
	void Update() {
		if(textMesh.richText) {
			textMesh.text = textMesh.text.Replace("<br>",Environment.NewLine);
		}
		textMesh.text = BreakText(textMesh.text);
	}
	
	public string BreakText(string text) {
		text = text.Replace("\\n",Environment.NewLine);
		if(autoWordWrap) {
			var input = text;
			// Existing breaks are kept; each piece is wrapped on its own and rejoined with "\n".
			var list = input.Split(new string[]{Environment.NewLine,"\r\n","\n"}, System.StringSplitOptions.None);
			text = String.Empty;
			for(int index = 0;index < list.Length;index++) {
				string line = list[index];
				if(line.Length > maxCharacterInLine) {
					var split = WordWrappedText(line,useHyphens);
					line = String.Empty;
					for(int i = 0;i < split.Length;i++) {
						string part = split[i];
						line += part;
						if(i < split.Length - 1) {
							line += "\n";
						}
					}
				}
				text += line;
				if(index < list.Length - 1) {
					text += "\n";
				}
			}
		}
		return text;
	}
	
	private string[] WordWrappedText(string text,bool useHyphens) {
		if(text.Length <= maxCharacterInLine || maxCharacterInLine <= 1) {
			return new string[] { text };
		}
		var input = TokenizeWords(text);
		print("wrap text: '"+text+"' ("+text.Length+" chars, "+input.Length+" words)");
		List<string> exportLines = new List<string>();
		string line = null;
		foreach(string token in input) {
			if(line == null && token.Length <= maxCharacterInLine) {
				line = token;
				continue;
			}
			else if(line == null) {line = String.Empty;};
			var newLine = String.Empty;
			// A line ending in a space takes the word directly; otherwise a space is added, hence
			// the strict check: with limit 10, "abcd" plus "efghi" gives "abcd efghi".
			if(line.EndsWith(" ") && line.Length+token.Length <= maxCharacterInLine) {
				newLine = line+token;
			}
			else if(line.Length+token.Length < maxCharacterInLine) {
				newLine = line+" "+token;
			}
			else if((useHyphens && line.Length+shortestSyllable < maxCharacterInLine && token.Length >= minWordLength) || token.Length > maxCharacterInLine) {
				newLine = line;
				if(!newLine.EndsWith(" ") && (!newLine.EndsWith("-") || newLine.EndsWith(" -"))) {newLine += " ";};
				var parts = HyphenizeWord(token);
				foreach(var part in parts) {
					// Fragments fill the line while they fit; then the line closes with "-" and
					// the fragment opens the next line, which stays current.
					if(newLine.Length+part.Length < maxCharacterInLine) {
						newLine += part;
					}
					else {
						if(!newLine.EndsWith(" ") && !newLine.EndsWith("-")) {
							newLine += "-";
						}
						exportLines.Add(newLine);
						newLine = part;
					}
				}
			}
			else {
				// No cut: emit the line, start the next one with this word, and stop reading words
				// once maxLines lines exist.
				if(line == null) {break;};
				exportLines.Add(line);
				line = token;
				if(exportLines.Count == maxLines) {break;};
				continue;
			}
			line = newLine;
		}
		if(line != null) {
			exportLines.Add(line);
		}
		
		// A wrap over maxLines is redone once with hyphens when forceMaxLineHypens is set;
		// otherwise the trailing lines are dropped.
		if(maxLines > 0 && exportLines.Count > maxLines) {
			if(forceMaxLineHypens && !useHyphens) return WordWrappedText(text,true);
			for(;exportLines.Count > maxLines;)exportLines.RemoveAt(exportLines.Count - 1);
		}
		
		
		return exportLines.ToArray();
	}
	
	private string[] TokenizeWords(string text) {
		return text.Split(new char[]{' ','\n','\r'},System.StringSplitOptions.RemoveEmptyEntries);
	}
	
	private string[] HyphenizeWord(string word) {
		List<string> parts = new List<string>();
		
		if(word.Length >= shortestSyllable*2) {
			// After each cut the word becomes the remainder and scanning restarts at position 2.
			for(int i = 1;i < word.Length-1;i++) {
				var hyphenizePos = word.IndexOfAny(seperators);
				if(hyphenizePos >= shortestSyllable) {
					print("hypen by seperator: "+ word.Substring(0,hyphenizePos+1));
					parts.Add(word.Substring(0,hyphenizePos+1));
					word = word.Substring(hyphenizePos+1);
					i = 1;
					continue;
				}
				string first = word.Substring(0,i);
				string last = word.Substring(i);
				
				
				// Forced cut once the head has maxCharacterInLine-1 characters; with limit 10,
				// that is a 9-character head.
				if(first.Length >= maxCharacterInLine-1) {
					print("forced hyphen: "+first);
					parts.Add(first);
					word = last;
					i = 1;
					continue;
				}
				
				// The context spans the word from its start, earlier parts included, so affix
				// tests see across previous cuts.
				string contextString = first;
				for(int p=parts.Count-1;p >= 0;--p) {
					contextString = parts[p] + contextString;
				}
				if(!IsHyphenAllowed(contextString,last)) {
					continue;
				}
				if(first != null) {
					// With shortestSyllable 2 and limit 10, "verbinden" is cut at "ver|binden", as
					// "ver" ends with "er", then at "bin|den", as "verbin" ends with "in". Tests
					// on the remainder are case-sensitive.
					foreach(string prefix in knownPrefixes) {
					
						if(contextString.ToLower().EndsWith(prefix)) {
							parts.Add(first);	
							word = last;
							first = null;
							i = 1;
							break;
						}
						if(last.StartsWith(prefix)) {
							parts.Add(first);	
							word = last;
							first = null;
							i = 1;
							break;
						}
					}
				}
				if(first != null) {
					foreach(string suffix in knownSuffixes) {
						
						if(contextString.ToLower().EndsWith(suffix)) {
							parts.Add(first);	
							word = last;
							first = null;
							i = 1;
							break;
						}
						if(last.StartsWith(suffix)) {
							parts.Add(first);	
							word = last;
							first = null;
							i = 1;
							break;
						}
					}
				}
				if(first != null) {
					foreach(string connection in connections) {
						if(last.StartsWith(connection)) {
							parts.Add(first);	
							word = last;
							first = null;
							i = 1;
							break;
						}
					}
				}
			}
		}
		parts.Add(word);
		
		// debug
		word = String.Empty;
		foreach(var p in parts) {
			if(!String.IsNullOrEmpty(word)) {
				word += "-";
			}
			word += p;
		}
		print("hyphenzie word: "+ word);
		
		return parts.ToArray();
	}
	
	private bool IsHyphenAllowed(string first,string last) {
		// Both sides need shortestSyllable characters and a vowel.
		if(first.Length < shortestSyllable) {return false;};
		if(last.Length < shortestSyllable) {return false;};
		if(first.IndexOfAny(vocals) == -1) {return false;};
		if(last.IndexOfAny(vocals) == -1) {return false;};
		if(last.IndexOfAny(seperators) >= 0 && last.IndexOfAny(seperators) <= shortestSyllable) {return false;};
		string hyphenOverlap = String.Empty;
		// The head's last letter plus the remainder's first letter, and then also its second, must
		// match no listed entry; "ve|rbinden" fails on "er".
		if(first.Length > 0)hyphenOverlap = first[first.Length - 1] + hyphenOverlap;
		if(last.Length > 0)hyphenOverlap += last[0];
		hyphenOverlap = hyphenOverlap.ToLower();
		foreach(var prefix in knownPrefixes) {
			if(hyphenOverlap == prefix) return false;
		}
		foreach(var suffix in knownSuffixes) {
			if(hyphenOverlap == suffix) return false;
		}
		foreach(var connection in connections) {
			if(hyphenOverlap == connection) return false;
		}
		if(last.Length > 1)hyphenOverlap += last[1];
		foreach(var prefix in knownPrefixes) {
			if(hyphenOverlap == prefix) return false;
		}
		foreach(var suffix in knownSuffixes) {
			if(hyphenOverlap == suffix) return false;
		}
		foreach(var connection in connections) {
			if(hyphenOverlap == connection) return false;
		}
		return true;
	}
}
