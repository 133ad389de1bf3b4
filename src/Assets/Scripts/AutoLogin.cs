using System;
using System.IO;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	public static class AutoLogin
	{
		private static string CredentialsFileName
		{
			get { return Path.Combine(Application.persistentDataPath, "autologin.txt"); }
		}

		private static LoginInfos _loginInfos;

		public static void Init()
		{
			_loginInfos = null;
			if (!File.Exists(CredentialsFileName))
			{
				return;
			}
			try
			{
				LoginInfos infos = new LoginInfos();
				fsData data;
				fsJsonParser.Parse(File.ReadAllText(CredentialsFileName), out data);
				fsSerializer serializer = new fsSerializer();
				serializer.TryDeserialize(data, ref infos);
				_loginInfos = infos;
			}
			catch (Exception e)
			{
				Debug.LogWarning("AutoLogin: unable to read the saved credentials: " + e.Message);
			}
		}

		public static LoginInfos GetAutoLoginData()
		{
			return _loginInfos;
		}

		public static void SaveCredentials(LoginInfos infos)
		{
			if (infos == null)
			{
				return;
			}
			_loginInfos = infos;
			fsData data;
			fsSerializer serializer = new fsSerializer();
			serializer.TrySerialize(infos, out data);
			File.WriteAllText(CredentialsFileName, data.ToString());
		}

		public static void DeleteCredentials()
		{
			_loginInfos = null;
			if (File.Exists(CredentialsFileName))
			{
				File.Delete(CredentialsFileName);
			}
		}
	}
}
