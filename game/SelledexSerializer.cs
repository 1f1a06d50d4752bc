/*
 * Converts a level hierarchy to and from the protobuf wire format by way of protobuf-net's
 * TypeModel hooks. The base class turns a runtime type into a key with GetKeyImpl, which is that
 * type's position in knownTypes, and then calls Serialize or Deserialize with the key. Each of
 * those dispatches to a typed Write or Read overload. Nested messages (a level's positions and
 * blocks, a block's position and surfaces) are written length-prefixed between StartSubItem and
 * EndSubItem, and read back by recursive calls to the matching Read. Enums go to fixed wire
 * integers through explicit switches, so the wire numbers depend on member names, not on member
 * order.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
using GarviZo;

/// <summary>
/// Derives from TypeModel so protobuf-net can drive it. It supplies key lookup and per-key
/// serialize and deserialize, and its only instance state is the fixed type list.
/// </summary>
public sealed class SelledexSerializer : ProtoBuf.Meta.TypeModel
{
  /// <summary>
  /// Gives each supported type a key by its position. The order set in the constructor must agree
  /// with the case numbers in Serialize and Deserialize; for example, index 3 is SurfaceModel and
  /// case 3 casts to SurfaceModel.
  /// </summary>
  private readonly Type[] knownTypes;

  /// <summary>
  /// Casting the array to IList&lt;Type&gt; gives an IndexOf that returns -1 for a type not in the
  /// list. For example, typeof(BlockModel) gives 2 and typeof(string) gives -1. Matching is by
  /// exact Type, so a subclass of a listed type also gets -1.
  /// </summary>
  protected override int GetKeyImpl(Type type) => ((IList<Type>) this.knownTypes).IndexOf(type);

  /// <summary>
  /// Writes each list element as its own field entry, not as a packed block. Every name becomes
  /// field 1 (length-delimited) and every id becomes field 2 (varint). For example, names [a, b]
  /// and ids [7] produce three entries in this order: 1:a, 1:b, 2:7.
  /// </summary>
  private static void Write(LevelNamesModel obj, ProtoWriter dest)
  {
    // Accepts only the exact type and rejects a derived instance, because this method writes only
    // the fields it knows about.
    if (obj.GetType() != typeof (LevelNamesModel))
      ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof (LevelNamesModel), obj.GetType());
    // A null list and an empty list both write nothing, so after a round trip the two cannot be
    // told apart.
    List<string> levelNameStrings = obj.LevelNameStrings;
    if (levelNameStrings != null)
    {
      foreach (string levelName in levelNameStrings)
      {
        ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
        ProtoWriter.WriteString(levelName, dest);
      }
    }
    // Ids are written after all names. Read does not rely on this order, since each field number
    // is handled separately.
    List<int> levelIds = obj.LevelIDs;
    if (levelIds != null)
    {
      foreach (int levelId in levelIds)
      {
        ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
        ProtoWriter.WriteInt32(levelId, dest);
      }
    }
  }

  /// <summary>
  /// Reads headers until ReadFieldHeader returns 0 at the end of the message or sub-item. When obj
  /// is passed in, new items are appended to its existing lists, so reading names [b] into an
  /// instance that already holds [a] gives [a, b]. The instance is created on the first field of
  /// any number, or at the end if there were no fields, so the result is never null.
  /// </summary>
  private static LevelNamesModel Read(LevelNamesModel obj, ProtoReader source)
  {
    int fieldNumber;
    while ((fieldNumber = source.ReadFieldHeader()) > 0)
    {
      switch (fieldNumber)
      {
        case 1:
          if (obj == null)
          {
            LevelNamesModel instance = new LevelNamesModel();
            // Registers the new instance with the reader before any of its fields are filled in.
            ProtoReader.NoteObject(instance, source);
            obj = instance;
          }
          List<string> names = obj.LevelNameStrings;
          // Keeps the original reference so the code can tell afterwards whether a new list was
          // made and has to be assigned back through the setter.
          List<string> originalNames = names;
          if (names == null)
            names = new List<string>();
          // Remembers the current field number so TryReadFieldHeader only consumes further headers
          // for that same field. A run such as 1,1,1 is read in one pass, and the loop stops at
          // the first different header, which the outer loop then handles.
          int nameField = source.FieldNumber;
          do
          {
            names.Add(source.ReadString());
          }
          while (source.TryReadFieldHeader(nameField));
          // Non-null only when the list was newly created. An existing list was extended in place
          // and needs no set.
          List<string> newNames = originalNames == names ? null : names;
          if (newNames != null)
          {
            obj.LevelNameStrings = newNames;
            continue;
          }
          continue;
        case 2:
          if (obj == null)
          {
            LevelNamesModel instance = new LevelNamesModel();
            ProtoReader.NoteObject(instance, source);
            obj = instance;
          }
          // The same in-place extension applies to ids, so field 2 entries that are split by other
          // fields still land in one list.
          List<int> ids = obj.LevelIDs;
          List<int> originalIds = ids;
          if (ids == null)
            ids = new List<int>();
          // Accepts both encodings of a repeated int: separate varint entries, which is what Write
          // emits, or one packed length-delimited block of varints.
          if (source.WireType != WireType.String)
          {
            int idField = source.FieldNumber;
            do
            {
              ids.Add(source.ReadInt32());
            }
            while (source.TryReadFieldHeader(idField));
          }
          else
          {
            // In the packed form all ids sit inside one length-prefixed block. HasSubValue stays
            // true until that block's bytes are used up, so a block holding 3, 7 and 9 adds three
            // ids.
            SubItemToken token = ProtoReader.StartSubItem(source);
            while (ProtoReader.HasSubValue(WireType.Variant, source))
              ids.Add(source.ReadInt32());
            ProtoReader.EndSubItem(token, source);
          }
          List<int> newIds = originalIds == ids ? null : ids;
          if (newIds != null)
          {
            obj.LevelIDs = newIds;
            continue;
          }
          continue;
        default:
          if (obj == null)
          {
            LevelNamesModel instance = new LevelNamesModel();
            ProtoReader.NoteObject(instance, source);
            obj = instance;
          }
          // An unknown field number is skipped according to its wire type, so data carrying extra
          // fields still loads.
          source.SkipField();
          continue;
      }
    }
    // obj is still null here only when the message had no fields at all; an empty instance is
    // returned instead of null.
    if (obj == null)
    {
      LevelNamesModel instance = new LevelNamesModel();
      ProtoReader.NoteObject(instance, source);
      obj = instance;
    }
    return obj;
  }

  /// <summary>
  /// Writes the name as field 1, the start and end positions as nested messages in fields 2 and 3,
  /// then one nested message per block in field 4. A null name, a null position or a null block
  /// list is omitted.
  /// </summary>
  private static void Write(LevelModel obj, ProtoWriter dest)
  {
    if (obj.GetType() != typeof (LevelModel))
      ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof (LevelModel), obj.GetType());
    string levelName = obj.LevelName;
    if (levelName != null)
    {
      ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
      ProtoWriter.WriteString(levelName, dest);
    }
    Grid3Model startPosition = obj.WorldStartPosition;
    if (startPosition != null)
    {
      ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
      // StartSubItem and EndSubItem bracket the nested Grid3Model so its length prefix can be
      // written. The token returned here must be passed to the matching EndSubItem.
      SubItemToken startToken = ProtoWriter.StartSubItem(startPosition, dest);
      SelledexSerializer.Write(startPosition, dest);
      ProtoWriter.EndSubItem(startToken, dest);
    }
    Grid3Model endPosition = obj.WorldEndPosition;
    if (endPosition != null)
    {
      ProtoWriter.WriteFieldHeader(3, WireType.String, dest);
      SubItemToken endToken = ProtoWriter.StartSubItem(endPosition, dest);
      SelledexSerializer.Write(endPosition, dest);
      ProtoWriter.EndSubItem(endToken, dest);
    }
    // Each block gets its own field 4 entry, so the block count is simply the number of field 4
    // entries in the stream.
    List<BlockModel> blocks = obj.Blocks;
    if (blocks != null)
    {
      foreach (BlockModel block in blocks)
      {
        ProtoWriter.WriteFieldHeader(4, WireType.String, dest);
        SubItemToken blockToken = ProtoWriter.StartSubItem(block, dest);
        SelledexSerializer.Write(block, dest);
        ProtoWriter.EndSubItem(blockToken, dest);
      }
    }
  }

  /// <summary>
  /// Nested positions are read into the existing instance when there is one, so a position in the
  /// stream overwrites only the coordinates it contains. Blocks, on the other hand, are always
  /// appended as new objects.
  /// </summary>
  private static LevelModel Read(LevelModel obj, ProtoReader source)
  {
    int fieldNumber;
    while ((fieldNumber = source.ReadFieldHeader()) > 0)
    {
      switch (fieldNumber)
      {
        case 1:
          if (obj == null)
          {
            LevelModel instance = new LevelModel();
            ProtoReader.NoteObject(instance, source);
            obj = instance;
          }
          // If field 1 appears more than once in a message, the last value wins.
          string levelName = source.ReadString();
          if (levelName != null)
          {
            obj.LevelName = levelName;
            continue;
          }
          continue;
        case 2:
          if (obj == null)
          {
            LevelModel instance = new LevelModel();
            ProtoReader.NoteObject(instance, source);
            obj = instance;
          }
          Grid3Model startPosition = obj.WorldStartPosition;
          // The token limits the nested read: Read(Grid3Model) stops at the end of this nested
          // block instead of the end of the whole stream, and EndSubItem then moves the reader
          // past the block.
          SubItemToken startToken = ProtoReader.StartSubItem(source);
          // Passing the existing position merges into it; when it is null, Read creates a new
          // Grid3Model.
          Grid3Model newStart = SelledexSerializer.Read(startPosition, source);
          ProtoReader.EndSubItem(startToken, source);
          if (newStart != null)
          {
            obj.WorldStartPosition = newStart;
            continue;
          }
          continue;
        case 3:
          if (obj == null)
          {
            LevelModel instance = new LevelModel();
            ProtoReader.NoteObject(instance, source);
            obj = instance;
          }
          Grid3Model endPosition = obj.WorldEndPosition;
          SubItemToken endToken = ProtoReader.StartSubItem(source);
          Grid3Model newEnd = SelledexSerializer.Read(endPosition, source);
          ProtoReader.EndSubItem(endToken, source);
          if (newEnd != null)
          {
            obj.WorldEndPosition = newEnd;
            continue;
          }
          continue;
        case 4:
          if (obj == null)
          {
            LevelModel instance = new LevelModel();
            ProtoReader.NoteObject(instance, source);
            obj = instance;
          }
          List<BlockModel> blocks = obj.Blocks;
          List<BlockModel> originalBlocks = blocks;
          if (blocks == null)
            blocks = new List<BlockModel>();
          // Consecutive field 4 entries are read in one loop; blocks separated by other fields are
          // still appended to the same list.
          int blockField = source.FieldNumber;
          do
          {
            SubItemToken blockToken = ProtoReader.StartSubItem(source);
            // Each block is read into a new instance (null is passed in), so blocks from the
            // stream are added as new elements and never merged into existing ones.
            BlockModel block = SelledexSerializer.Read((BlockModel) null, source);
            ProtoReader.EndSubItem(blockToken, source);
            blocks.Add(block);
          }
          while (source.TryReadFieldHeader(blockField));
          List<BlockModel> newBlocks = originalBlocks == blocks ? null : blocks;
          if (newBlocks != null)
          {
            obj.Blocks = newBlocks;
            continue;
          }
          continue;
        default:
          if (obj == null)
          {
            LevelModel instance = new LevelModel();
            ProtoReader.NoteObject(instance, source);
            obj = instance;
          }
          source.SkipField();
          continue;
      }
    }
    if (obj == null)
    {
      LevelModel instance = new LevelModel();
      ProtoReader.NoteObject(instance, source);
      obj = instance;
    }
    return obj;
  }

  /// <summary>
  /// Writes the block type as field 1, the position as field 2 and the surfaces as field 5. Field
  /// numbers 3 and 4 are never written here, and Read skips them if they appear.
  /// </summary>
  private static void Write(BlockModel obj, ProtoWriter dest)
  {
    if (obj.GetType() != typeof (BlockModel))
      ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof (BlockModel), obj.GetType());
    BlockTypes blockType = obj.BlockType;
    // Empty is the default and is omitted. A reader that sees no field 1 keeps whatever BlockType
    // the instance already had.
    if (blockType != BlockTypes.Empty)
    {
      ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
      // Maps each enum member to its wire number explicitly. Any value outside the listed members
      // goes to ThrowEnumException instead of being written.
      switch (blockType)
      {
        case BlockTypes.Empty:
          ProtoWriter.WriteInt32(0, dest);
          break;
        case BlockTypes.CubePlatform:
          ProtoWriter.WriteInt32(1, dest);
          break;
        case BlockTypes.Bomb:
          ProtoWriter.WriteInt32(2, dest);
          break;
        case BlockTypes.RobotPlatform:
          ProtoWriter.WriteInt32(3, dest);
          break;
        case BlockTypes.MovableCube:
          ProtoWriter.WriteInt32(4, dest);
          break;
        case BlockTypes.DONOTUSE1:
          ProtoWriter.WriteInt32(5, dest);
          break;
        case BlockTypes.DONOTUSE2:
          ProtoWriter.WriteInt32(6, dest);
          break;
        case BlockTypes.DONOTUSE3:
          ProtoWriter.WriteInt32(7, dest);
          break;
        case BlockTypes.DONOTUSE4:
          ProtoWriter.WriteInt32(8, dest);
          break;
        case BlockTypes.DONOTUSE5:
          ProtoWriter.WriteInt32(9, dest);
          break;
        case BlockTypes.DONOTUSE6:
          ProtoWriter.WriteInt32(10, dest);
          break;
        case BlockTypes.RedRobotPlatform:
          ProtoWriter.WriteInt32(11, dest);
          break;
        case BlockTypes.GreenRobotPlatform:
          ProtoWriter.WriteInt32(12, dest);
          break;
        case BlockTypes.BlueRobotPlatform:
          ProtoWriter.WriteInt32(13, dest);
          break;
        default:
          ProtoWriter.ThrowEnumException(dest, blockType);
          break;
      }
    }
    // A null position is omitted. On read, a block without field 2 keeps whatever Position its
    // instance already had.
    Grid3Model position = obj.Position;
    if (position != null)
    {
      ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
      SubItemToken positionToken = ProtoWriter.StartSubItem(position, dest);
      SelledexSerializer.Write(position, dest);
      ProtoWriter.EndSubItem(positionToken, dest);
    }
    // One nested message per surface under field 5. A null or empty list writes nothing.
    List<SurfaceModel> surfaces = obj.Surfaces;
    if (surfaces != null)
    {
      foreach (SurfaceModel surface in surfaces)
      {
        ProtoWriter.WriteFieldHeader(5, WireType.String, dest);
        SubItemToken surfaceToken = ProtoWriter.StartSubItem(surface, dest);
        SelledexSerializer.Write(surface, dest);
        ProtoWriter.EndSubItem(surfaceToken, dest);
      }
    }
  }

  /// <summary>
  /// Fields are applied one at a time as they arrive. Field 3 and field 4 entries, and any other
  /// unknown number, fall into the default branch and are skipped.
  /// </summary>
  private static BlockModel Read(BlockModel obj, ProtoReader source)
  {
    // blockType is only scratch space for the switch below. It reaches the property only when
    // field 1 is present.
    BlockTypes blockType = BlockTypes.Empty;
    int fieldNumber;
    while ((fieldNumber = source.ReadFieldHeader()) > 0)
    {
      switch (fieldNumber)
      {
        case 1:
          if (obj == null)
          {
            BlockModel instance = new BlockModel();
            ProtoReader.NoteObject(instance, source);
            obj = instance;
          }
          // This mapping must mirror the one in Write. For example, wire 5 becomes DONOTUSE1 and
          // wire 13 becomes BlueRobotPlatform.
          int value = source.ReadInt32();
          switch (value)
          {
            case 0:
              blockType = BlockTypes.Empty;
              break;
            case 1:
              blockType = BlockTypes.CubePlatform;
              break;
            case 2:
              blockType = BlockTypes.Bomb;
              break;
            case 3:
              blockType = BlockTypes.RobotPlatform;
              break;
            case 4:
              blockType = BlockTypes.MovableCube;
              break;
            case 5:
              blockType = BlockTypes.DONOTUSE1;
              break;
            case 6:
              blockType = BlockTypes.DONOTUSE2;
              break;
            case 7:
              blockType = BlockTypes.DONOTUSE3;
              break;
            case 8:
              blockType = BlockTypes.DONOTUSE4;
              break;
            case 9:
              blockType = BlockTypes.DONOTUSE5;
              break;
            case 10:
              blockType = BlockTypes.DONOTUSE6;
              break;
            case 11:
              blockType = BlockTypes.RedRobotPlatform;
              break;
            case 12:
              blockType = BlockTypes.GreenRobotPlatform;
              break;
            case 13:
              blockType = BlockTypes.BlueRobotPlatform;
              break;
            default:
              source.ThrowEnumException(typeof (BlockTypes), value);
              break;
          }
          // Assigning on each field 1 means the last occurrence in a message decides the type.
          obj.BlockType = blockType;
          continue;
        case 2:
          if (obj == null)
          {
            BlockModel instance = new BlockModel();
            ProtoReader.NoteObject(instance, source);
            obj = instance;
          }
          Grid3Model position = obj.Position;
          SubItemToken positionToken = ProtoReader.StartSubItem(source);
          Grid3Model newPosition = SelledexSerializer.Read(position, source);
          ProtoReader.EndSubItem(positionToken, source);
          if (newPosition != null)
          {
            obj.Position = newPosition;
            continue;
          }
          continue;
        // This must be 5 to match Write. A different number here would send surfaces to the skip
        // branch.
        case 5:
          if (obj == null)
          {
            BlockModel instance = new BlockModel();
            ProtoReader.NoteObject(instance, source);
            obj = instance;
          }
          // As with blocks in a level, an existing surface list is extended in place instead of
          // replaced.
          List<SurfaceModel> surfaces = obj.Surfaces;
          List<SurfaceModel> originalSurfaces = surfaces;
          if (surfaces == null)
            surfaces = new List<SurfaceModel>();
          int surfaceField = source.FieldNumber;
          do
          {
            SubItemToken surfaceToken = ProtoReader.StartSubItem(source);
            // Each surface is read into a new SurfaceModel, so existing surfaces are never merged
            // with incoming ones.
            SurfaceModel surface = SelledexSerializer.Read((SurfaceModel) null, source);
            ProtoReader.EndSubItem(surfaceToken, source);
            surfaces.Add(surface);
          }
          while (source.TryReadFieldHeader(surfaceField));
          List<SurfaceModel> newSurfaces = originalSurfaces == surfaces ? null : surfaces;
          if (newSurfaces != null)
          {
            obj.Surfaces = newSurfaces;
            continue;
          }
          continue;
        default:
          if (obj == null)
          {
            BlockModel instance = new BlockModel();
            ProtoReader.NoteObject(instance, source);
            obj = instance;
          }
          source.SkipField();
          continue;
      }
    }
    if (obj == null)
    {
      BlockModel instance = new BlockModel();
      ProtoReader.NoteObject(instance, source);
      obj = instance;
    }
    return obj;
  }

  /// <summary>
  /// Writes up to three varint fields: type (1), direction (2) and rotation (3), each left out at
  /// its zero-mapped default. For example, a Spikes surface facing Left with rotation Up writes
  /// only 1:7 and 2:2.
  /// </summary>
  private static void Write(SurfaceModel obj, ProtoWriter dest)
  {
    if (obj.GetType() != typeof (SurfaceModel))
      ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof (SurfaceModel), obj.GetType());
    SurfaceTypes surfaceType = obj.SurfaceType;
    // Empty maps to wire 0 and is omitted. A surface with only defaults becomes an empty
    // sub-message.
    if (surfaceType != SurfaceTypes.Empty)
    {
      // Field 1 is written only when the type differs from Empty.
      ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
      switch (surfaceType)
      {
        case SurfaceTypes.Empty:
          ProtoWriter.WriteInt32(0, dest);
          break;
        case SurfaceTypes.Spawn:
          ProtoWriter.WriteInt32(1, dest);
          break;
        case SurfaceTypes.Button:
          ProtoWriter.WriteInt32(2, dest);
          break;
        case SurfaceTypes.Terminal:
          ProtoWriter.WriteInt32(3, dest);
          break;
        case SurfaceTypes.BotExit:
          ProtoWriter.WriteInt32(4, dest);
          break;
        case SurfaceTypes.CubeExit:
          ProtoWriter.WriteInt32(5, dest);
          break;
        case SurfaceTypes.BombArrow:
          ProtoWriter.WriteInt32(6, dest);
          break;
        case SurfaceTypes.Spikes:
          ProtoWriter.WriteInt32(7, dest);
          break;
        case SurfaceTypes.CollectableMoveForward:
          ProtoWriter.WriteInt32(8, dest);
          break;
        case SurfaceTypes.CollectableRotateLeft:
          ProtoWriter.WriteInt32(9, dest);
          break;
        case SurfaceTypes.CollectableRotateRight:
          ProtoWriter.WriteInt32(10, dest);
          break;
        case SurfaceTypes.CollectableLoop:
          ProtoWriter.WriteInt32(11, dest);
          break;
        case SurfaceTypes.CollectableWhile:
          ProtoWriter.WriteInt32(12, dest);
          break;
        case SurfaceTypes.CollectableIf:
          ProtoWriter.WriteInt32(13, dest);
          break;
        case SurfaceTypes.CollectableFunction:
          ProtoWriter.WriteInt32(14, dest);
          break;
        default:
          ProtoWriter.ThrowEnumException(dest, surfaceType);
          break;
      }
    }
    // Direction and rotation use the same table, 0 Up to 5 Back.
    Direction direction = obj.Direction;
    // Up maps to wire 0 and is omitted.
    if (direction != Direction.Up)
    {
      ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
      switch (direction)
      {
        case Direction.Up:
          ProtoWriter.WriteInt32(0, dest);
          break;
        case Direction.Down:
          ProtoWriter.WriteInt32(1, dest);
          break;
        case Direction.Left:
          ProtoWriter.WriteInt32(2, dest);
          break;
        case Direction.Right:
          ProtoWriter.WriteInt32(3, dest);
          break;
        case Direction.Forward:
          ProtoWriter.WriteInt32(4, dest);
          break;
        case Direction.Back:
          ProtoWriter.WriteInt32(5, dest);
          break;
        default:
          ProtoWriter.ThrowEnumException(dest, direction);
          break;
      }
    }
    // This returns early when rotation is Up. Because of this, rotation must stay the last
    // field: anything added below would be skipped for Up rotations.
    Direction rotation = obj.Rotation;
    if (rotation == Direction.Up)
      return;
    // Rotation goes to field 3. Read decodes it with the same table it uses for direction.
    ProtoWriter.WriteFieldHeader(3, WireType.Variant, dest);
    switch (rotation)
    {
      case Direction.Up:
        ProtoWriter.WriteInt32(0, dest);
        break;
      case Direction.Down:
        ProtoWriter.WriteInt32(1, dest);
        break;
      case Direction.Left:
        ProtoWriter.WriteInt32(2, dest);
        break;
      case Direction.Right:
        ProtoWriter.WriteInt32(3, dest);
        break;
      case Direction.Forward:
        ProtoWriter.WriteInt32(4, dest);
        break;
      case Direction.Back:
        ProtoWriter.WriteInt32(5, dest);
        break;
      default:
        ProtoWriter.ThrowEnumException(dest, rotation);
        break;
    }
  }

  /// <summary>
  /// The direction local is scratch space for both field 2 (direction) and field 3 (rotation). Each
  /// case sets it before assigning it, so no value carries over from one field to the other.
  /// </summary>
  private static SurfaceModel Read(SurfaceModel obj, ProtoReader source)
  {
    // surfaceTypes is likewise scratch space and reaches the property only inside the field 1
    // case.
    SurfaceTypes surfaceTypes = SurfaceTypes.Empty;
    Direction direction = Direction.Up;
    int fieldNumber;
    while ((fieldNumber = source.ReadFieldHeader()) > 0)
    {
      switch (fieldNumber)
      {
        case 1:
          if (obj == null)
          {
            SurfaceModel instance = new SurfaceModel();
            ProtoReader.NoteObject(instance, source);
            obj = instance;
          }
          int typeValue = source.ReadInt32();
          switch (typeValue)
          {
            case 0:
              surfaceTypes = SurfaceTypes.Empty;
              break;
            case 1:
              surfaceTypes = SurfaceTypes.Spawn;
              break;
            case 2:
              surfaceTypes = SurfaceTypes.Button;
              break;
            case 3:
              surfaceTypes = SurfaceTypes.Terminal;
              break;
            case 4:
              surfaceTypes = SurfaceTypes.BotExit;
              break;
            case 5:
              surfaceTypes = SurfaceTypes.CubeExit;
              break;
            case 6:
              surfaceTypes = SurfaceTypes.BombArrow;
              break;
            case 7:
              surfaceTypes = SurfaceTypes.Spikes;
              break;
            case 8:
              surfaceTypes = SurfaceTypes.CollectableMoveForward;
              break;
            case 9:
              surfaceTypes = SurfaceTypes.CollectableRotateLeft;
              break;
            case 10:
              surfaceTypes = SurfaceTypes.CollectableRotateRight;
              break;
            case 11:
              surfaceTypes = SurfaceTypes.CollectableLoop;
              break;
            case 12:
              surfaceTypes = SurfaceTypes.CollectableWhile;
              break;
            case 13:
              surfaceTypes = SurfaceTypes.CollectableIf;
              break;
            case 14:
              surfaceTypes = SurfaceTypes.CollectableFunction;
              break;
            default:
              source.ThrowEnumException(typeof (SurfaceTypes), typeValue);
              break;
          }
          // When field 1 is absent, the instance keeps its current SurfaceType rather than being
          // reset to Empty.
          obj.SurfaceType = surfaceTypes;
          continue;
        case 2:
          if (obj == null)
          {
            SurfaceModel instance = new SurfaceModel();
            ProtoReader.NoteObject(instance, source);
            obj = instance;
          }
          // The direction and rotation mappings must match the Direction write tables: 0 is Up
          // through to 5 is Back.
          int directionValue = source.ReadInt32();
          switch (directionValue)
          {
            case 0:
              direction = Direction.Up;
              break;
            case 1:
              direction = Direction.Down;
              break;
            case 2:
              direction = Direction.Left;
              break;
            case 3:
              direction = Direction.Right;
              break;
            case 4:
              direction = Direction.Forward;
              break;
            case 5:
              direction = Direction.Back;
              break;
            default:
              source.ThrowEnumException(typeof (Direction), directionValue);
              break;
          }
          obj.Direction = direction;
          continue;
        case 3:
          if (obj == null)
          {
            SurfaceModel instance = new SurfaceModel();
            ProtoReader.NoteObject(instance, source);
            obj = instance;
          }
          // Uses the same 0 to 5 table as field 2, but the result is assigned to Rotation. For
          // example, wire 3 sets Rotation to Right.
          int rotationValue = source.ReadInt32();
          switch (rotationValue)
          {
            case 0:
              direction = Direction.Up;
              break;
            case 1:
              direction = Direction.Down;
              break;
            case 2:
              direction = Direction.Left;
              break;
            case 3:
              direction = Direction.Right;
              break;
            case 4:
              direction = Direction.Forward;
              break;
            case 5:
              direction = Direction.Back;
              break;
            default:
              source.ThrowEnumException(typeof (Direction), rotationValue);
              break;
          }
          obj.Rotation = direction;
          continue;
        default:
          if (obj == null)
          {
            SurfaceModel instance = new SurfaceModel();
            ProtoReader.NoteObject(instance, source);
            obj = instance;
          }
          // Field numbers other than 1 to 3 are skipped.
          source.SkipField();
          continue;
      }
    }
    // An empty nested message, such as one written for a surface with all three values at their
    // defaults, ends here with a new instance.
    if (obj == null)
    {
      SurfaceModel instance = new SurfaceModel();
      ProtoReader.NoteObject(instance, source);
      obj = instance;
    }
    return obj;
  }

  /// <summary>
  /// A bare BlockTypes value is written wrapped as field 1. Unlike inside BlockModel, Empty is still
  /// written here.
  /// </summary>
  private static void Write(BlockTypes obj, ProtoWriter dest)
  {
    ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
    switch (obj)
    {
      case BlockTypes.Empty:
        ProtoWriter.WriteInt32(0, dest);
        break;
      case BlockTypes.CubePlatform:
        ProtoWriter.WriteInt32(1, dest);
        break;
      case BlockTypes.Bomb:
        ProtoWriter.WriteInt32(2, dest);
        break;
      case BlockTypes.RobotPlatform:
        ProtoWriter.WriteInt32(3, dest);
        break;
      case BlockTypes.MovableCube:
        ProtoWriter.WriteInt32(4, dest);
        break;
      case BlockTypes.DONOTUSE1:
        ProtoWriter.WriteInt32(5, dest);
        break;
      case BlockTypes.DONOTUSE2:
        ProtoWriter.WriteInt32(6, dest);
        break;
      case BlockTypes.DONOTUSE3:
        ProtoWriter.WriteInt32(7, dest);
        break;
      case BlockTypes.DONOTUSE4:
        ProtoWriter.WriteInt32(8, dest);
        break;
      case BlockTypes.DONOTUSE5:
        ProtoWriter.WriteInt32(9, dest);
        break;
      case BlockTypes.DONOTUSE6:
        ProtoWriter.WriteInt32(10, dest);
        break;
      case BlockTypes.RedRobotPlatform:
        ProtoWriter.WriteInt32(11, dest);
        break;
      case BlockTypes.GreenRobotPlatform:
        ProtoWriter.WriteInt32(12, dest);
        break;
      case BlockTypes.BlueRobotPlatform:
        ProtoWriter.WriteInt32(13, dest);
        break;
      default:
        ProtoWriter.ThrowEnumException(dest, obj);
        break;
    }
  }

  /// <summary>
  /// obj only selects this overload; the result comes only from the wire integer. For example, 12
  /// gives GreenRobotPlatform and 14 goes to the throw helper.
  /// </summary>
  private static BlockTypes Read(BlockTypes obj, ProtoReader source)
  {
    int wireValue = source.ReadInt32();
    switch (wireValue)
    {
      case 0:
        return BlockTypes.Empty;
      case 1:
        return BlockTypes.CubePlatform;
      case 2:
        return BlockTypes.Bomb;
      case 3:
        return BlockTypes.RobotPlatform;
      case 4:
        return BlockTypes.MovableCube;
      case 5:
        return BlockTypes.DONOTUSE1;
      case 6:
        return BlockTypes.DONOTUSE2;
      case 7:
        return BlockTypes.DONOTUSE3;
      case 8:
        return BlockTypes.DONOTUSE4;
      case 9:
        return BlockTypes.DONOTUSE5;
      case 10:
        return BlockTypes.DONOTUSE6;
      case 11:
        return BlockTypes.RedRobotPlatform;
      case 12:
        return BlockTypes.GreenRobotPlatform;
      case 13:
        return BlockTypes.BlueRobotPlatform;
      default:
        source.ThrowEnumException(typeof (BlockTypes), wireValue);
        break;
    }
    // Reached only if ThrowEnumException returns, because every valid wire value has already
    // returned above.
    return BlockTypes.Empty;
  }

  /// <summary>
  /// Writes a bare SurfaceTypes value as field 1, including Empty as 0, using the same table as
  /// Write(SurfaceModel).
  /// </summary>
  private static void Write(SurfaceTypes obj, ProtoWriter dest)
  {
    ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
    switch (obj)
    {
      case SurfaceTypes.Empty:
        ProtoWriter.WriteInt32(0, dest);
        break;
      case SurfaceTypes.Spawn:
        ProtoWriter.WriteInt32(1, dest);
        break;
      case SurfaceTypes.Button:
        ProtoWriter.WriteInt32(2, dest);
        break;
      case SurfaceTypes.Terminal:
        ProtoWriter.WriteInt32(3, dest);
        break;
      case SurfaceTypes.BotExit:
        ProtoWriter.WriteInt32(4, dest);
        break;
      case SurfaceTypes.CubeExit:
        ProtoWriter.WriteInt32(5, dest);
        break;
      case SurfaceTypes.BombArrow:
        ProtoWriter.WriteInt32(6, dest);
        break;
      case SurfaceTypes.Spikes:
        ProtoWriter.WriteInt32(7, dest);
        break;
      case SurfaceTypes.CollectableMoveForward:
        ProtoWriter.WriteInt32(8, dest);
        break;
      case SurfaceTypes.CollectableRotateLeft:
        ProtoWriter.WriteInt32(9, dest);
        break;
      case SurfaceTypes.CollectableRotateRight:
        ProtoWriter.WriteInt32(10, dest);
        break;
      case SurfaceTypes.CollectableLoop:
        ProtoWriter.WriteInt32(11, dest);
        break;
      case SurfaceTypes.CollectableWhile:
        ProtoWriter.WriteInt32(12, dest);
        break;
      case SurfaceTypes.CollectableIf:
        ProtoWriter.WriteInt32(13, dest);
        break;
      case SurfaceTypes.CollectableFunction:
        ProtoWriter.WriteInt32(14, dest);
        break;
      default:
        ProtoWriter.ThrowEnumException(dest, obj);
        break;
    }
  }

  /// <summary>
  /// Uses the same 0 to 14 table as the field 1 case in Read(SurfaceModel). For example, wire 8
  /// gives CollectableMoveForward.
  /// </summary>
  private static SurfaceTypes Read(SurfaceTypes obj, ProtoReader source)
  {
    int wireValue = source.ReadInt32();
    switch (wireValue)
    {
      case 0:
        return SurfaceTypes.Empty;
      case 1:
        return SurfaceTypes.Spawn;
      case 2:
        return SurfaceTypes.Button;
      case 3:
        return SurfaceTypes.Terminal;
      case 4:
        return SurfaceTypes.BotExit;
      case 5:
        return SurfaceTypes.CubeExit;
      case 6:
        return SurfaceTypes.BombArrow;
      case 7:
        return SurfaceTypes.Spikes;
      case 8:
        return SurfaceTypes.CollectableMoveForward;
      case 9:
        return SurfaceTypes.CollectableRotateLeft;
      case 10:
        return SurfaceTypes.CollectableRotateRight;
      case 11:
        return SurfaceTypes.CollectableLoop;
      case 12:
        return SurfaceTypes.CollectableWhile;
      case 13:
        return SurfaceTypes.CollectableIf;
      case 14:
        return SurfaceTypes.CollectableFunction;
      default:
        source.ThrowEnumException(typeof (SurfaceTypes), wireValue);
        break;
    }
    // Reached only if the throw helper returns.
    return SurfaceTypes.Empty;
  }

  /// <summary>
  /// Writes a bare Direction as field 1 with the table used for a surface's direction and rotation.
  /// Up is written as 0 here, not left out.
  /// </summary>
  private static void Write(Direction obj, ProtoWriter dest)
  {
    ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
    switch (obj)
    {
      case Direction.Up:
        ProtoWriter.WriteInt32(0, dest);
        break;
      case Direction.Down:
        ProtoWriter.WriteInt32(1, dest);
        break;
      case Direction.Left:
        ProtoWriter.WriteInt32(2, dest);
        break;
      case Direction.Right:
        ProtoWriter.WriteInt32(3, dest);
        break;
      case Direction.Forward:
        ProtoWriter.WriteInt32(4, dest);
        break;
      case Direction.Back:
        ProtoWriter.WriteInt32(5, dest);
        break;
      default:
        ProtoWriter.ThrowEnumException(dest, obj);
        break;
    }
  }

  /// <summary>
  /// For example, wire 4 returns Forward. Any value outside 0 to 5 goes to the throw helper, and
  /// the final return is reached only if that helper returns.
  /// </summary>
  private static Direction Read(Direction obj, ProtoReader source)
  {
    int wireValue = source.ReadInt32();
    switch (wireValue)
    {
      case 0:
        return Direction.Up;
      case 1:
        return Direction.Down;
      case 2:
        return Direction.Left;
      case 3:
        return Direction.Right;
      case 4:
        return Direction.Forward;
      case 5:
        return Direction.Back;
      default:
        source.ThrowEnumException(typeof (Direction), wireValue);
        break;
    }
    return Direction.Up;
  }

  /// <summary>
  /// Each coordinate equal to 0 is left out. For example, (0, 5, 0) writes only field 2 with 5, and
  /// (0, 0, 0) produces an empty nested message.
  /// </summary>
  private static void Write(Grid3Model obj, ProtoWriter dest)
  {
    if (obj.GetType() != typeof (Grid3Model))
      ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof (Grid3Model), obj.GetType());
    int x = obj.X;
    if (x != 0)
    {
      ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
      ProtoWriter.WriteInt32(x, dest);
    }
    int y = obj.Y;
    if (y != 0)
    {
      ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
      ProtoWriter.WriteInt32(y, dest);
    }
    int z = obj.Z;
    // The early return works only because Z is the last field. Anything added after it would be
    // skipped whenever Z is 0.
    if (z == 0)
      return;
    ProtoWriter.WriteFieldHeader(3, WireType.Variant, dest);
    ProtoWriter.WriteInt32(z, dest);
  }

  /// <summary>
  /// A coordinate missing from the stream leaves the matching property as it was. Merging {field 2:
  /// 5} into an existing (1, 2, 3) gives (1, 5, 3).
  /// </summary>
  private static Grid3Model Read(Grid3Model obj, ProtoReader source)
  {
    int fieldNumber;
    while ((fieldNumber = source.ReadFieldHeader()) > 0)
    {
      switch (fieldNumber)
      {
        case 1:
          if (obj == null)
          {
            Grid3Model instance = new Grid3Model();
            ProtoReader.NoteObject(instance, source);
            obj = instance;
          }
          obj.X = source.ReadInt32();
          continue;
        case 2:
          if (obj == null)
          {
            Grid3Model instance = new Grid3Model();
            ProtoReader.NoteObject(instance, source);
            obj = instance;
          }
          obj.Y = source.ReadInt32();
          continue;
        case 3:
          if (obj == null)
          {
            Grid3Model instance = new Grid3Model();
            ProtoReader.NoteObject(instance, source);
            obj = instance;
          }
          obj.Z = source.ReadInt32();
          continue;
        default:
          if (obj == null)
          {
            Grid3Model instance = new Grid3Model();
            ProtoReader.NoteObject(instance, source);
            obj = instance;
          }
          source.SkipField();
          continue;
      }
    }
    if (obj == null)
    {
      Grid3Model instance = new Grid3Model();
      ProtoReader.NoteObject(instance, source);
      obj = instance;
    }
    return obj;
  }

  /// <summary>
  /// Called by protobuf-net with the key from GetKeyImpl. Each case casts value to the type at that
  /// index in knownTypes. A key outside 0 to 7 matches no case, and nothing is written.
  /// </summary>
  protected override void Serialize(int key, object value, ProtoWriter dest)
  {
    switch (key)
    {
      case 0:
        SelledexSerializer.Write((LevelNamesModel) value, dest);
        break;
      case 1:
        SelledexSerializer.Write((LevelModel) value, dest);
        break;
      case 2:
        SelledexSerializer.Write((BlockModel) value, dest);
        break;
      case 3:
        SelledexSerializer.Write((SurfaceModel) value, dest);
        break;
      case 4:
        // For the enum keys the value is unboxed, and the enum overloads wrap it as field 1.
        SelledexSerializer.Write((BlockTypes) value, dest);
        break;
      case 5:
        SelledexSerializer.Write((SurfaceTypes) value, dest);
        break;
      case 6:
        SelledexSerializer.Write((Direction) value, dest);
        break;
      case 7:
        SelledexSerializer.Write((Grid3Model) value, dest);
        break;
    }
  }

  /// <summary>
  /// value is the existing object to merge into, or null. Model types pass it straight to their
  /// Read. Enum keys go through helpers, because unboxing a null object into an enum would throw.
  /// </summary>
  protected override object Deserialize(int key, object value, ProtoReader source)
  {
    switch (key)
    {
      case 0:
        return SelledexSerializer.Read((LevelNamesModel) value, source);
      case 1:
        return SelledexSerializer.Read((LevelModel) value, source);
      case 2:
        return SelledexSerializer.Read((BlockModel) value, source);
      case 3:
        return SelledexSerializer.Read((SurfaceModel) value, source);
      case 4:
        return SelledexSerializer.ReadBlockTypes(value, source);
      case 5:
        return SelledexSerializer.ReadSurfaceTypes(value, source);
      case 6:
        return SelledexSerializer.ReadDirection(value, source);
      case 7:
        return SelledexSerializer.Read((Grid3Model) value, source);
      default:
        // Keys outside 0 to 7 return null.
        return null;
    }
  }

  /// <summary>
  /// Unboxes value when it is present and passes Empty otherwise. Read(BlockTypes) does not use the
  /// enum passed in, so both paths return the value read from the wire.
  /// </summary>
  internal static object ReadBlockTypes(object value, ProtoReader source)
  {
    if (value != null)
      return SelledexSerializer.Read((BlockTypes) value, source);
    return SelledexSerializer.Read(BlockTypes.Empty, source);
  }

  /// <summary>
  /// Same pattern for SurfaceTypes, with Empty standing in for a null value.
  /// </summary>
  internal static object ReadSurfaceTypes(object value, ProtoReader source)
  {
    if (value != null)
      return SelledexSerializer.Read((SurfaceTypes) value, source);
    return SelledexSerializer.Read(SurfaceTypes.Empty, source);
  }

  /// <summary>
  /// Same pattern for Direction, with Up standing in for a null value.
  /// </summary>
  internal static object ReadDirection(object value, ProtoReader source)
  {
    if (value != null)
      return SelledexSerializer.Read((Direction) value, source);
    return SelledexSerializer.Read(Direction.Up, source);
  }

  /// <summary>
  /// The array order defines keys 0 to 7 for GetKeyImpl, Serialize and Deserialize. Inserting or
  /// reordering a type here shifts every later key, so both switches need the same change.
  /// </summary>
  public SelledexSerializer() => this.knownTypes = new Type[8]
  {
    typeof (LevelNamesModel),
    typeof (LevelModel),
    typeof (BlockModel),
    typeof (SurfaceModel),
    typeof (BlockTypes),
    typeof (SurfaceTypes),
    typeof (Direction),
    typeof (Grid3Model)
  };
}
