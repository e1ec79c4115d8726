/*
 * Checks entered activation codes against a table of SHA-1 hashes with expiry dates loaded from a
 * JSON resource, and sets the global activated flag on a match that has not expired. Codes are
 * upper-cased, encoded as ISO-8859-1 and hashed to lowercase hex without separators, so the table
 * keys must be in that form.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Assets.FenvilorLib.Unity3D.Application;

namespace Assets.FenvilorLib.Unity3D.PromoCode
{
  public class ActivationCodeManager
  {
    private const string DefalultPathToJson = "promo_codes.json";

	  private readonly Dictionary<String, DateTime> _activationCodes = new Dictionary<string, DateTime>();
		public ActivationCodeManager() : this(DefalultPathToJson)
		{
		}

    public ActivationCodeManager(string pathToJson)
    {
      // Resources.Load takes a path without its extension, so the .json suffix is stripped. Each
      // value is parsed as an invariant-culture date, and a repeated key keeps its last value.
      var codes = UnityEngine.Resources.Load<UnityEngine.TextAsset>(System.IO.Path.ChangeExtension(pathToJson, null));
      foreach (var code in Boomlagoon.JSON.JSONObject.Parse(codes.text))
        _activationCodes[code.Key] = DateTime.Parse(code.Value.Str, System.Globalization.CultureInfo.InvariantCulture);
    }

		public ActivationResult TryActivate(string code)
	  {
		  var codeHash = Sha1(code.ToUpper());

		  if (!_activationCodes.ContainsKey(codeHash))
			  return ActivationResult.InvalidCode;

		  // Compares midnight of the stored date with the current time, so a code is rejected from
		  // the start of its listed day onward.
		  if (_activationCodes[codeHash].Date < DateTime.Now)
			  return ActivationResult.ExpiredCode;

			ApplicationBase.Options.IsActivated = true;
			return ActivationResult.Success;
	  }

		private string Sha1(string text)
	  {
			var enc = Encoding.GetEncoding("ISO-8859-1");
			var bytes = enc.GetBytes(text);

			var sha = new SHA1CryptoServiceProvider();
			var result = sha.ComputeHash(bytes);

			return BitConverter.ToString(result).Replace("-", string.Empty).ToLower();
	  }

    public enum ActivationResult
    {
      Success,
      InvalidCode,
      ExpiredCode
    }
  }
}
