/*
 * Checks the SelledexSerializer model against the protobuf wire format. It covers a full
 * LevelModel round trip, the rejection of enum values beyond each enum's last member, and how
 * null, empty and default parts are written and read. Write and Read wrap Serialize and
 * Deserialize on in-memory streams, and all tests share one static serializer. The round-trip
 * bytes are also read by protobuf-net's runtime Serializer, so the two must agree on the encoding.
 */
using System.Collections.Generic;
using System.IO;
using GarviZo;
using ProtoBuf;
using Xunit;

public class SerializerTests
{
    /// <summary>
    /// Created once, when the class is first used, and shared by every test.
    /// </summary>
    static readonly SelledexSerializer Model = new SelledexSerializer();

    static byte[] Write(object value)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            Model.Serialize(stream, value);
            // ToArray returns exactly the bytes written, whatever the stream's position.
            return stream.ToArray();
        }
    }

    static T Read<T>(byte[] bytes)
    {
        // Passing null as the existing value makes Deserialize build a new instance of the given
        // type, which is then cast to T.
        using (MemoryStream stream = new MemoryStream(bytes))
            return (T)Model.Deserialize(stream, null, typeof(T));
    }

    [Fact]
    public void LevelModelRoundTripsBlocksSurfacesAndDirections()
    {
        // The model mixes a block with two surfaces, one with one surface and one with none, and
        // includes a negative coordinate, so absent, zero and negative values all make the trip.
        LevelModel level = new LevelModel
        {
            LevelName = "Hub 1 - 2",
            WorldStartPosition = new Grid3Model(0, 0, 0),
            WorldEndPosition = new Grid3Model(4, 2, -3),
            Blocks = new List<BlockModel>
            {
                new BlockModel { BlockType = BlockTypes.CubePlatform, Position = new Grid3Model(1, 0, 2), Surfaces = new List<SurfaceModel>
                {
                    new SurfaceModel { SurfaceType = SurfaceTypes.Spawn, Direction = Direction.Up, Rotation = Direction.Back },
                    new SurfaceModel { SurfaceType = SurfaceTypes.CollectableFunction, Direction = Direction.Left, Rotation = Direction.Forward },
                } },
                new BlockModel { BlockType = BlockTypes.BlueRobotPlatform, Position = new Grid3Model(-1, 5, 0), Surfaces = new List<SurfaceModel>
                {
                    new SurfaceModel { SurfaceType = SurfaceTypes.BotExit, Direction = Direction.Down, Rotation = Direction.Right },
                } },
                new BlockModel { BlockType = BlockTypes.Bomb, Position = new Grid3Model(3, 1, 1) },
            }
        };
        byte[] bytes = Write(level);
        LevelModel back = Read<LevelModel>(bytes);

        Assert.Equal("Hub 1 - 2", back.LevelName);
        // Grid3Model formats as "(x, y, z)", so comparing strings checks all three coordinates at
        // once, including the -3.
        Assert.Equal("(4, 2, -3)", back.WorldEndPosition.ToString());
        Assert.Equal(new[] { BlockTypes.CubePlatform, BlockTypes.BlueRobotPlatform, BlockTypes.Bomb }, back.Blocks.ConvertAll(b => b.BlockType));
        Assert.Equal("(-1, 5, 0)", back.Blocks[1].Position.ToString());
        SurfaceModel function = back.Blocks[0].Surfaces[1];
        // A tuple compares type, direction and rotation together; the three values differ, so
        // swapping any two fields would fail.
        Assert.Equal((SurfaceTypes.CollectableFunction, Direction.Left, Direction.Forward), (function.SurfaceType, function.Direction, function.Rotation));
        SurfaceModel exit = back.Blocks[1].Surfaces[0];
        Assert.Equal((SurfaceTypes.BotExit, Direction.Down, Direction.Right), (exit.SurfaceType, exit.Direction, exit.Rotation));
        // The wire values are protobuf-net's own: its runtime model reads the same bytes alike.
        LevelModel viaRuntime;
        // Serializer.Deserialize<T> reads with protobuf-net's default runtime type model rather
        // than with Model.
        using (MemoryStream stream = new MemoryStream(bytes))
            viaRuntime = Serializer.Deserialize<LevelModel>(stream);
        Assert.Equal(BlockTypes.BlueRobotPlatform, viaRuntime.Blocks[1].BlockType);
        Assert.Equal(Direction.Right, viaRuntime.Blocks[1].Surfaces[0].Rotation);
        Assert.Equal(SurfaceTypes.CollectableFunction, viaRuntime.Blocks[0].Surfaces[1].SurfaceType);
    }

    /// <summary>
    /// Each case is one field key and one varint: 0x08, 0x10 and 0x18 are fields 1, 2 and 3 with
    /// varint wire type in protobuf encoding.
    /// </summary>
    [Theory]
    [InlineData(new byte[] { 0x08, 14 }, typeof(BlockModel))]    // BlockTypes past BlueRobotPlatform
    [InlineData(new byte[] { 0x08, 15 }, typeof(SurfaceModel))]  // SurfaceTypes past CollectableFunction
    [InlineData(new byte[] { 0x10, 6 }, typeof(SurfaceModel))]   // Direction past Back
    [InlineData(new byte[] { 0x18, 6 }, typeof(SurfaceModel))]   // rotation past Back
    public void WireValuePastTheLastMemberThrows(byte[] bytes, System.Type type)
    {
        // ThrowsAny accepts any exception type, so only the failure is pinned, not which
        // exception.
        using (MemoryStream stream = new MemoryStream(bytes))
            Assert.ThrowsAny<System.Exception>(() => Model.Deserialize(stream, null, type));
    }

    [Fact]
    public void AbsentAndEmptyPartsReadBackAsTheCommentsSay()
    {
        // Null and empty lists both write nothing; an empty message still gives an instance.
        Assert.Empty(Write(new LevelNamesModel { LevelNameStrings = new List<string>(), LevelIDs = null }));
        // Zero bytes make a valid empty message, and the list inside stays null rather than empty.
        LevelNamesModel names = Read<LevelNamesModel>(new byte[0]);
        Assert.NotNull(names);
        Assert.Null(names.LevelNameStrings);
        // Ids are written unpacked, [4, 7] as 0x10 0x04 0x10 0x07; the packed form reads too.
        Assert.Equal(new byte[] { 0x10, 0x04, 0x10, 0x07 }, Write(new LevelNamesModel { LevelIDs = new List<int> { 4, 7 } }));
        // 0x12 is field 2 with length-delimited wire type and 0x02 its length, followed by the
        // varints 4 and 7, so LevelIDs reads the packed form even though it writes unpacked.
        Assert.Equal(new[] { 4, 7 }, Read<LevelNamesModel>(new byte[] { 0x12, 0x02, 0x04, 0x07 }).LevelIDs);
        // Zero coordinates are omitted: (0, 5, 0) writes only field 2.
        Assert.Equal(new byte[] { 0x10, 0x05 }, Write(new Grid3Model(0, 5, 0)));
        // A default surface is an empty sub-message; a block with no surfaces keeps a null list.
        LevelModel level = Read<LevelModel>(Write(new LevelModel { Blocks = new List<BlockModel>
        {
            new BlockModel { BlockType = BlockTypes.CubePlatform, Position = new Grid3Model(), Surfaces = new List<SurfaceModel> { new SurfaceModel() } },
            new BlockModel { BlockType = BlockTypes.RobotPlatform },
        } }));
        // A name and start position that were never set read back as null.
        Assert.Null(level.LevelName);
        Assert.Null(level.WorldStartPosition);
        SurfaceModel surface = Assert.Single(level.Blocks[0].Surfaces);
        // With no fields in the sub-message, all three members read back as SurfaceTypes.Empty and
        // Direction.Up.
        Assert.Equal((SurfaceTypes.Empty, Direction.Up, Direction.Up), (surface.SurfaceType, surface.Direction, surface.Rotation));
        // An all-zero Position writes no fields but is still present, so it reads back as (0, 0,
        // 0); a Position that was never set reads back as null.
        Assert.Equal("(0, 0, 0)", level.Blocks[0].Position.ToString());
        Assert.Null(level.Blocks[1].Surfaces);
        Assert.Null(level.Blocks[1].Position);
    }
}
