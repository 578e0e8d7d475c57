/*
 * Stores localized name, version and description strings in three dictionaries keyed by language
 * tag. The setters keep the first value given for a tag and return false for any later one. The
 * getters look up the exact tag, then the "other" entry, and otherwise return an empty string.
 * Descriptions have their escaped line-break sequence replaced on entry, so the stored and
 * returned text already contains real newlines.
 */
using System;
using System.Collections.Generic;

namespace RalmeDor.Models.Data
{
    /// <summary>
    /// WEBインストーラー情報のUiTextクラス。説明は改行タグを置換する。
    /// </summary>
    public class UiText
    {
        /// <summary>対象言語キーがなかった場合のOther用のキー。</summary>
        private readonly string _otherLanguageTag = "other";

        /// <summary>Name用辞書。</summary>
        private readonly Dictionary<string, string> _languageTagName = new Dictionary<string, string>();

        /// <summary>Version用辞書。</summary>
        private readonly Dictionary<string, string> _languageTagVersion = new Dictionary<string, string>();

        /// <summary>Description用辞書。</summary>
        private readonly Dictionary<string, string> _languageTagDescription = new Dictionary<string, string>();

        /// <summary>
        /// 名前を設定する。
        /// </summary>
        /// <param name="languageTag">言語キー。</param>
        /// <param name="name">名前。</param>
        /// <returns>成功すれば<c>true</c>。</returns>
        public bool SetName(string languageTag, string name)
        {
            // Keys are compared case-sensitively by the default dictionary comparer, so 'en' and
            // 'EN' are separate entries, and a null tag makes ContainsKey throw.
            if (this._languageTagName.ContainsKey(languageTag))
            {
                // A second value for the same tag is rejected and the first one stays.
                return false;
            }

            this._languageTagName.Add(languageTag, name);
            return true;
        }

        /// <summary>
        /// 名前を取得する。
        /// </summary>
        /// <param name="languageTag">言語キー。</param>
        /// <returns>名前。</returns>
        public string GetName(string languageTag)
        {
            // For example, with entries for 'en' and 'other', GetName('de') returns the 'other'
            // text. With only 'en' it returns an empty string, never null.
            if (this._languageTagName.ContainsKey(languageTag))
            {
                return this._languageTagName[languageTag];
            }
            else if (this._languageTagName.ContainsKey(this._otherLanguageTag))
            {
                return this._languageTagName[this._otherLanguageTag];
            }

            return string.Empty;
        }

        /// <summary>
        /// バージョンを設定する。
        /// </summary>
        /// <param name="languageTag">言語キー。</param>
        /// <param name="version">バージョン。</param>
        /// <returns>成功すれば<c>true</c>。</returns>
        public bool SetVersion(string languageTag, string version)
        {
            if (this._languageTagVersion.ContainsKey(languageTag))
            {
                return false;
            }

            this._languageTagVersion.Add(languageTag, version);
            return true;
        }

        /// <summary>
        /// バージョンを取得する。
        /// </summary>
        /// <param name="languageTag">言語キー。</param>
        /// <returns>バージョン。</returns>
        public string GetVersion(string languageTag)
        {
            // Follows the same exact-tag, then "other", then empty-string order as GetName.
            if (this._languageTagVersion.ContainsKey(languageTag))
            {
                return this._languageTagVersion[languageTag];
            }
            else if (this._languageTagVersion.ContainsKey(this._otherLanguageTag))
            {
                return this._languageTagVersion[this._otherLanguageTag];
            }

            return string.Empty;
        }

        /// <summary>
        /// 説明を設定する。
        /// </summary>
        /// <param name="languageTag">言語キー。</param>
        /// <param name="description">説明。</param>
        /// <returns>成功すれば<c>true</c>。</returns>
        public bool SetDescription(string languageTag, string description)
        {
            // The duplicate check runs before the replacement, so a rejected duplicate is returned
            // as false without its text being processed.
            if (this._languageTagDescription.ContainsKey(languageTag))
            {
                return false;
            }

            // 文字列置換。
            string replacedDescription = description.Replace("\\r\\n", Environment.NewLine);

            // Only the four-character text backslash, r, backslash, n is converted to
            // Environment.NewLine; real line breaks already in the input pass through unchanged.
            this._languageTagDescription.Add(languageTag, replacedDescription);
            return true;
        }

        /// <summary>
        /// 説明を取得する。
        /// </summary>
        /// <param name="languageTag">言語キー。</param>
        /// <returns>説明。</returns>
        public string GetDescription(string languageTag)
        {
            // Returns the converted text, so callers get platform newlines rather than escape
            // sequences.
            if (this._languageTagDescription.ContainsKey(languageTag))
            {
                return this._languageTagDescription[languageTag];
            }
            else if (this._languageTagDescription.ContainsKey(this._otherLanguageTag))
            {
                return this._languageTagDescription[this._otherLanguageTag];
            }

            return string.Empty;
        }
    }
}
