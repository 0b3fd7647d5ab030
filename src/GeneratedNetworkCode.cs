/*
 * Serializes ship loadouts, per-player battle records and attack data for the network layer. Each
 * reader takes fields in exactly the order its writer puts them, so a change to one side must be
 * matched on the other. The composite helpers build on the smaller ones: a ClientInfo carries a
 * NetworkShipset, and that carries two string arrays.
 */
using UnityEngine.Networking;

namespace Unity
{
	/// <summary>
	/// The weaver's readers and writers for the game's own types sent in RPCs and messages. Ints go
	/// packed; an array goes as its length, then its items, and a null one as empty.
	/// </summary>
	public class GeneratedNetworkCode
	{
		public static void _WriteArrayString_None(NetworkWriter writer, string[] value)
		{
			if (value == null) {
				// A null array writes the same zero count as an empty one, so the reader gives
				// back an empty array, never null.
				writer.Write((ushort)0);
				return;
			}
			// The count is a 16-bit value, so arrays round-trip only up to 65,535 items.
			writer.Write((ushort)value.Length);
			for (ushort i = 0; i < value.Length; i++) {
				writer.Write(value[i]);
			}
		}

		public static string[] _ReadArrayString_None(NetworkReader reader)
		{
			// The count is read as written, so a zero count gives an empty array.
			int length = reader.ReadUInt16();
			string[] array = new string[length];
			for (int i = 0; i < length; i++) {
				array[i] = reader.ReadString();
			}
			return array;
		}

		public static void _WriteNetworkShipset_None(NetworkWriter writer, NetworkShipset value)
		{
			// The ship id goes first, then weapons, then subsystems, matching the read order
			// below.
			writer.Write(value.shipId);
			_WriteArrayString_None(writer, value.weapons);
			_WriteArrayString_None(writer, value.subsystems);
		}

		public static NetworkShipset _ReadNetworkShipset_None(NetworkReader reader)
		{
			return new NetworkShipset {
				shipId = reader.ReadString(),
				weapons = _ReadArrayString_None(reader),
				subsystems = _ReadArrayString_None(reader)
			};
		}

		public static void _WriteClientInfo_None(NetworkWriter writer, ClientInfo value)
		{
			writer.Write(value.assetId);
			// A negative int is sent as its unsigned bit pattern and cast back on read, so -1 goes
			// out as 4294967295 and returns as -1, at the cost of the longest packed form.
			writer.WritePackedUInt32((uint)value.connectionId);
			writer.Write(value.userId);
			writer.Write(value.userName);
			writer.WritePackedUInt32((uint)value.group);
			_WriteNetworkShipset_None(writer, value.shipConfig);
			writer.WritePackedUInt32((uint)value.exp);
			writer.WritePackedUInt32((uint)value.credits);
			writer.WritePackedUInt32((uint)value.kills);
			writer.WritePackedUInt32((uint)value.deaths);
			writer.WritePackedUInt32((uint)value.points);
			writer.Write(value.win);
		}

		/// <summary>
		/// Field order mirrors _WriteClientInfo_None exactly, the embedded shipset included.
		/// </summary>
		public static ClientInfo _ReadClientInfo_None(NetworkReader reader)
		{
			return new ClientInfo {
				assetId = reader.ReadNetworkHash128(),
				connectionId = (int)reader.ReadPackedUInt32(),
				userId = reader.ReadString(),
				userName = reader.ReadString(),
				group = (int)reader.ReadPackedUInt32(),
				shipConfig = _ReadNetworkShipset_None(reader),
				exp = (int)reader.ReadPackedUInt32(),
				credits = (int)reader.ReadPackedUInt32(),
				kills = (int)reader.ReadPackedUInt32(),
				deaths = (int)reader.ReadPackedUInt32(),
				points = (int)reader.ReadPackedUInt32(),
				win = reader.ReadBoolean()
			};
		}

		public static void _WriteArrayClientInfo_None(NetworkWriter writer, ClientInfo[] value)
		{
			if (value == null) {
				writer.Write((ushort)0);
				return;
			}
			writer.Write((ushort)value.Length);
			for (ushort i = 0; i < value.Length; i++) {
				_WriteClientInfo_None(writer, value[i]);
			}
		}

		public static ClientInfo[] _ReadArrayClientInfo_None(NetworkReader reader)
		{
			int length = reader.ReadUInt16();
			ClientInfo[] array = new ClientInfo[length];
			for (int i = 0; i < length; i++) {
				array[i] = _ReadClientInfo_None(reader);
			}
			return array;
		}

		public static void _WriteAttackArgs_None(NetworkWriter writer, AttackArgs value)
		{
			// The vectors and the damage are written at full size, not packed; receiver and
			// attacker go as network ids.
			writer.Write(value.attackDirection);
			writer.Write(value.attackPoint);
			writer.Write(value.damage);
			writer.Write(value.receiver);
			writer.Write(value.attacker);
		}

		public static AttackArgs _ReadAttackArgs_None(NetworkReader reader)
		{
			return new AttackArgs {
				attackDirection = reader.ReadVector3(),
				attackPoint = reader.ReadVector3(),
				damage = reader.ReadSingle(),
				receiver = reader.ReadNetworkId(),
				attacker = reader.ReadNetworkId()
			};
		}
	}
}
