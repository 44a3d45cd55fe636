/*
 * Reads packed ".smd" model files into mesh data and builds Unity models from them, and also reads
 * the header table of implant model packs. Each public loader looks up a ModelPackHeader by file
 * name in _projSTLPackHeaders. It then finds the pack under the persistent path or else the
 * streaming-assets path, checks the MD5 when the file starts with a zero int32, and picks a
 * material through SMDTextureLoadBytes. From the header version it picks one of three body
 * parsers, which read little-endian floats and ints from the header's startIndex into an STLData
 * holding faces (three vertices, uvs, colors and running indices each) and a bounding box.
 * MeshEX.Create3DModel turns that STLData into a model under a transform, and the caller's
 * callback gets the load state and the material.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using SysaTix.Core.Defines;
using SysaTix.Core.Model;

namespace SysaTix.Core.Files
{
    /// <summary>
    /// 파일 관리자
    /// </summary>
    public partial class FileManager : MonoBehaviour
    {
        #region Private Functions

        /// <summary>
        /// STL Body 파싱 함수 ver.1o1
        /// </summary>
        /// <param name="assetBytes">STL 바이트 데이터</param>
        /// <param name="faceCount">폐스 카운트</param>
        /// <param name="startIndex">패킹 배열 인덱스[바디 시작지점]</param>
        /// <param name="offset">좌표 오프셋[모델 스왑 시 가끔 다른 위치에 로딩될 수 있기 때문에 강제로 위치 고정시킨다.]</param>
        /// <returns>STL Body 파싱 함수</returns>
        private STLData ParseSMDPackBody(byte[] assetBytes, uint faceCount, int startIndex, Vector3 offset)
        {
            // faceCount is unsigned here, so the check only rejects zero; a null result tells the
            // caller that nothing could be parsed.
            if (assetBytes == null || assetBytes.Length == 0 || faceCount <= 0)
            {
                return null;
            }

            // vertexIndex numbers face corners in read order across the whole body.
            STLData stlData = new STLData();
            int vertexIndex = 0;
            // The bounds start at the opposite float extremes, so the first face's vertices
            // replace them.
            Vector3 vBoundMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 vBoundMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

            try
            {
                using (BinaryReader br = new BinaryReader(new System.IO.MemoryStream(assetBytes), System.Text.Encoding.ASCII))
                {
                    // startIndex is an absolute byte offset into assetBytes where the first face
                    // record begins.
                    br.BaseStream.Seek(startIndex, System.IO.SeekOrigin.Begin);

                    stlData.faceCount = faceCount;

                    // Each face record is 50 bytes: a 12-byte normal, three 12-byte xyz vertices,
                    // then a 2-byte attribute that is skipped. Face k therefore starts at
                    // startIndex + 50k; with startIndex 84 and faceCount 2, reading ends at byte
                    // 184.
                    for (int i = 0; i < stlData.faceCount; ++i)
                    {
                        STLFaceData faceData = new STLFaceData();
                        // The normal goes into a separate list on stlData rather than into the
                        // face, in the same order as faces.
                        stlData.normals.Add(new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle()));
                        faceData.vertex1 = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
                        faceData.vertex2 = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
                        faceData.vertex3 = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());

                        // Corners are never shared: face 0 gets indices 0,1,2 and face 1 gets
                        // 3,4,5, so the index count is three times faceCount.
                        faceData.index1 = vertexIndex++;
                        faceData.index2 = vertexIndex++;
                        faceData.index3 = vertexIndex++;

                        // This record carries no color, so every corner gets transparent black.
                        faceData.color1 = new Color32(0, 0, 0, 0);
                        faceData.color2 = new Color32(0, 0, 0, 0);
                        faceData.color3 = new Color32(0, 0, 0, 0);

                        // Skipping the 2-byte attribute keeps the next face's normal aligned at
                        // its 50-byte boundary.
                        br.BaseStream.Seek(2, System.IO.SeekOrigin.Current);

                        // The record has no texture coordinates, so each face gets the same fixed
                        // uv triangle.
                        faceData.uv1 = new Vector2(0.0f, 0.0f);
                        faceData.uv2 = new Vector2(0.0f, 1.0f);
                        faceData.uv3 = new Vector2(1.0f, 0.0f);

                        stlData.faces.Add(faceData);
                        // MinimumVector and MaximumVector fold the face's three vertices into the
                        // running bounds by ref.
                        MinimumVector(ref vBoundMin, faceData.vertex1, faceData.vertex2, faceData.vertex3);
                        MaximumVector(ref vBoundMax, faceData.vertex1, faceData.vertex2, faceData.vertex3);
                    }

                    // The offset is only stored on the result; the vertices read above are left as
                    // they are in the file.
                    stlData.offset = offset;
                    stlData.vBoundMin = vBoundMin;
                    stlData.vBoundMax = vBoundMax;
                }
            }
            catch (Exception e)
            {
                // A body shorter than faceCount records makes a read throw, which lands here, so
                // partly read faces are dropped and null is returned.
                Debug.Log("smd1 load fail : " + Environment.TickCount.ToString() + " / " + e.Message);
                return null;
            }

            return stlData;
        }

        /// <summary>
        /// STL Body 파싱 함수 ver.1o2
        /// </summary>
        /// <param name="bytes">STL 바이트 데이터</param>
        /// <param name="header">STL 패킹 헤더</param>
        /// <param name="offset">좌표 오프셋[모델 스왑 시 가끔 다른 위치에 로딩될 수 있기 때문에 강제로 위치 고정시킨다.]</param>
        /// <returns>STL Body 파싱 함수</returns>
        private STLData ParseSMDPackBody(byte[] bytes, ModelPackHeader header, Vector3 offset)
        {
            // header.faceCount is cast to uint below, so this signed check also keeps negative
            // counts from turning into huge loop bounds.
            if (bytes == null || bytes.Length == 0 || header.faceCount <= 0)
            {
                return null;
            }

            STLData stlData = new STLData();
            int vertexIndex = 0;
            Vector3 vBoundMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 vBoundMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

            try
            {
                using (BinaryReader br = new BinaryReader(new System.IO.MemoryStream(bytes), System.Text.Encoding.ASCII))
                {
                    // Reading starts at the header's startIndex, an absolute offset into bytes.
                    br.BaseStream.Seek(header.startIndex, System.IO.SeekOrigin.Begin);

                    // The loop bound comes from the header, not from the length of bytes; a short
                    // body throws and is caught below.
                    stlData.faceCount = (uint)header.faceCount;

                    for (int i = 0; i < stlData.faceCount; ++i)
                    {
                        STLFaceData faceData = new STLFaceData();

                        switch (header.type)
                        {
                            // Default and STL records are 36 bytes per face: three xyz vertices
                            // with no normal and no attribute bytes.
                            case SMDModelType.Default:
                            case SMDModelType.STL:
                                faceData.vertex1 = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
                                faceData.vertex2 = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
                                faceData.vertex3 = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());

                                // As in the legacy parser, each face takes three new running
                                // indices, so no vertex is shared between faces.
                                faceData.index1 = vertexIndex++;
                                faceData.index2 = vertexIndex++;
                                faceData.index3 = vertexIndex++;

                                faceData.color1 = new Color32(0, 0, 0, 0);
                                faceData.color2 = new Color32(0, 0, 0, 0);
                                faceData.color3 = new Color32(0, 0, 0, 0);

                                faceData.uv1 = new Vector2(0.0f, 0.0f);
                                faceData.uv2 = new Vector2(0.0f, 1.0f);
                                faceData.uv3 = new Vector2(1.0f, 0.0f);
                                break;
                            // PLY records are 72 bytes per face: for each corner, a 12-byte
                            // vertex, an 8-byte uv and a 4-byte packed color, in that order.
                            case SMDModelType.PLY:
                                faceData.vertex1 = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
                                faceData.uv1 = new Vector2(br.ReadSingle(), br.ReadSingle());
                                int color1 = br.ReadInt32();
                                // The packed int is read as ARGB: bits 24 to 31 give alpha, 16 to
                                // 23 red, 8 to 15 green and 0 to 7 blue. For example, 0x80FF4020
                                // gives r 255, g 64, b 32, a 128.
                                faceData.color1 = new Color32((byte)((color1 >> 0x10) & 0xff), (byte)((color1 >> 0x8) & 0xff),
                                                              (byte)((color1) & 0xff), (byte)((color1 >> 0x18) & 0xff));

                                faceData.vertex2 = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
                                faceData.uv2 = new Vector2(br.ReadSingle(), br.ReadSingle());
                                int color2 = br.ReadInt32();
                                faceData.color2 = new Color32((byte)((color2 >> 0x10) & 0xff), (byte)((color2 >> 0x8) & 0xff),
                                                              (byte)((color2) & 0xff), (byte)((color2 >> 0x18) & 0xff));

                                faceData.vertex3 = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
                                faceData.uv3 = new Vector2(br.ReadSingle(), br.ReadSingle());
                                int color3 = br.ReadInt32();
                                faceData.color3 = new Color32((byte)((color3 >> 0x10) & 0xff), (byte)((color3 >> 0x8) & 0xff),
                                                              (byte)((color3) & 0xff), (byte)((color3 >> 0x18) & 0xff));

                                faceData.index1 = vertexIndex++;
                                faceData.index2 = vertexIndex++;
                                faceData.index3 = vertexIndex++;
                                break;
                            // OBJ records are 60 bytes per face: a 12-byte vertex and an 8-byte uv
                            // for each corner, with no color, so colors fall back to transparent
                            // black.
                            case SMDModelType.OBJ:
                                faceData.vertex1 = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
                                faceData.uv1 = new Vector2(br.ReadSingle(), br.ReadSingle());
                                faceData.vertex2 = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
                                faceData.uv2 = new Vector2(br.ReadSingle(), br.ReadSingle());
                                faceData.vertex3 = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
                                faceData.uv3 = new Vector2(br.ReadSingle(), br.ReadSingle());

                                faceData.color1 = new Color32(0, 0, 0, 0);
                                faceData.color2 = new Color32(0, 0, 0, 0);
                                faceData.color3 = new Color32(0, 0, 0, 0);

                                faceData.index1 = vertexIndex++;
                                faceData.index2 = vertexIndex++;
                                faceData.index3 = vertexIndex++;
                                break;
                            default:
                                // A type not listed here reads no bytes and adds no face for this
                                // turn of the loop.
                                continue;
                        }

                        // The bounds are only updated for faces that were actually added.
                        stlData.faces.Add(faceData);
                        MinimumVector(ref vBoundMin, faceData.vertex1, faceData.vertex2, faceData.vertex3);
                        MaximumVector(ref vBoundMax, faceData.vertex1, faceData.vertex2, faceData.vertex3);
                    }

                    stlData.offset = offset;
                    stlData.vBoundMin = vBoundMin;
                    stlData.vBoundMax = vBoundMax;
                }
            }
            catch (Exception e)
            {
                // Any read or cast failure discards the partial result and returns null, which the
                // callers treat as a failed load.
                Debug.Log("smd2 load fail : " + Environment.TickCount.ToString() + " / " + e.Message);
                return null;
            }

            return stlData;
        }

        /// <summary>
        /// 버텍스 인덱스 STL Body 파싱 함수 ver.1o2
        /// </summary>
        /// <param name="bytes">STL 바이트 데이터</param>
        /// <param name="header">STL 패킹 헤더</param>
        /// <param name="offset">좌표 오프셋[모델 스왑 시 가끔 다른 위치에 로딩될 수 있기 때문에 강제로 위치 고정시킨다.]</param>
        /// <returns>STL Body 파싱 함수</returns>
        private STLData IsVertexIndexedSMDPackBodyParsing(byte[] bytes, ModelPackHeader header, Vector3 offset)
        {
            // Same guard as the per-face parser; a zero or negative header.faceCount yields null
            // before any bytes are read.
            if (bytes == null || bytes.Length == 0 || header.faceCount <= 0)
            {
                return null;
            }

            STLData stlData = new STLData();
            // faceCount and offset are set before parsing, so they are already on stlData even if
            // a later step fails and null is returned.
            stlData.faceCount = (uint)header.faceCount;
            stlData.offset = offset;
            Vector3 vBoundMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

            Vector3 vBoundMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            // vertexIndex still numbers output corners one by one; the indices read from the file
            // only choose which table entry to copy.
            int vertexIndex = 0;
            int newVertexIndex1 = 0;
            int newVertexIndex2 = 0;
            int newVertexIndex3 = 0;
            int uvIndex1 = 0;
            int uvIndex2 = 0;
            int uvIndex3 = 0;
            int colorIndex1 = 0;
            int colorIndex2 = 0;
            int colorIndex3 = 0;

            try
            {
                using (BinaryReader br = new BinaryReader(new System.IO.MemoryStream(bytes), System.Text.Encoding.ASCII))
                {
                    // Every indexed layout starts at startIndex with an int32 vertex count
                    // followed by that many 12-byte xyz vertices.
                    br.BaseStream.Seek(header.startIndex, System.IO.SeekOrigin.Begin);

                    switch (header.type)
                    {
                        case SMDModelType.Default:
                        case SMDModelType.STL:
                            List<Vector3> vertices = new List<Vector3>();

                            // For example, a count of 4 means 48 bytes of vertices follow before
                            // the face indices.
                            int vertecsCount = br.ReadInt32();

                            for (int v = 0; v < vertecsCount; ++v)
                            {
                                vertices.Add(new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle()));
                            }

                            // After the vertex table, each face is three int32 indices into it, 12
                            // bytes per face.
                            for (int i = 0; i < stlData.faceCount; ++i)
                            {
                                newVertexIndex1 = br.ReadInt32();
                                newVertexIndex2 = br.ReadInt32();
                                newVertexIndex3 = br.ReadInt32();

                                // An index outside the table throws ArgumentOutOfRangeException,
                                // which the catch below turns into a null result.
                                STLFaceData faceData = new STLFaceData
                                {
                                    vertex1 = vertices[newVertexIndex1],
                                    vertex2 = vertices[newVertexIndex2],
                                    vertex3 = vertices[newVertexIndex3],

                                    index1 = vertexIndex++,
                                    index2 = vertexIndex++,
                                    index3 = vertexIndex++,

                                    color1 = new Color32(0, 0, 0, 0),
                                    color2 = new Color32(0, 0, 0, 0),
                                    color3 = new Color32(0, 0, 0, 0),

                                    uv1 = new Vector2(0.0f, 0.0f),
                                    uv2 = new Vector2(0.0f, 1.0f),
                                    uv3 = new Vector2(1.0f, 0.0f)
                                };

                                stlData.faces.Add(faceData);

                                MinimumVector(ref vBoundMin, faceData.vertex1, faceData.vertex2, faceData.vertex3);
                                MaximumVector(ref vBoundMax, faceData.vertex1, faceData.vertex2, faceData.vertex3);

                                // The bounds are written back on every face, so after the loop
                                // stlData holds the values for all faces.
                                stlData.vBoundMin = vBoundMin;
                                stlData.vBoundMax = vBoundMax;
                            }

                            // The tables are only needed while faces are built; the faces keep
                            // their own Vector3 values.
                            vertices.Clear();

                            break;
                        case SMDModelType.PLY:
                            List<Vector3> vertices2 = new List<Vector3>();

                            // The PLY layout is the vertex table, then an int32 uv count with that
                            // many 8-byte uvs, then nine int32 per face (36 bytes).
                            int vertecsCount2 = br.ReadInt32();

                            for (int v = 0; v < vertecsCount2; ++v)
                            {
                                vertices2.Add(new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle()));
                            }

                            List<Vector2> uvCoords = new List<Vector2>();

                            // For example, a uv count of 3 means 24 bytes of uvs follow before the
                            // first face.
                            int uvCount = br.ReadInt32();

                            for (int v = 0; v < uvCount; ++v)
                            {
                                uvCoords.Add(new Vector2(br.ReadSingle(), br.ReadSingle()));
                            }

                            for (int i = 0; i < stlData.faceCount; ++i)
                            {
                                // The nine ints of a face are three vertex indices, three uv
                                // indices and three values for the corner colors, in that order.
                                newVertexIndex1 = br.ReadInt32();
                                newVertexIndex2 = br.ReadInt32();
                                newVertexIndex3 = br.ReadInt32();

                                uvIndex1 = br.ReadInt32();
                                uvIndex2 = br.ReadInt32();
                                uvIndex3 = br.ReadInt32();

                                // Despite their names, the color values are packed ARGB colors
                                // used directly and not indices into any table.
                                colorIndex1 = br.ReadInt32();
                                colorIndex2 = br.ReadInt32();
                                colorIndex3 = br.ReadInt32();

                                STLFaceData faceData = new STLFaceData
                                {
                                    vertex1 = vertices2[newVertexIndex1],
                                    vertex2 = vertices2[newVertexIndex2],
                                    vertex3 = vertices2[newVertexIndex3],

                                    uv1 = uvCoords[uvIndex1],
                                    uv2 = uvCoords[uvIndex2],
                                    uv3 = uvCoords[uvIndex3],

                                    color1 = new Color32((byte)((colorIndex1 >> 0x10) & 0xff), (byte)((colorIndex1 >> 0x8) & 0xff),
                                                         (byte)((colorIndex1) & 0xff), (byte)((colorIndex1 >> 0x18) & 0xff)),
                                    color2 = new Color32((byte)((colorIndex2 >> 0x10) & 0xff), (byte)((colorIndex2 >> 0x8) & 0xff),
                                                         (byte)((colorIndex2) & 0xff), (byte)((colorIndex2 >> 0x18) & 0xff)),
                                    color3 = new Color32((byte)((colorIndex3 >> 0x10) & 0xff), (byte)((colorIndex3 >> 0x8) & 0xff),
                                                         (byte)((colorIndex3) & 0xff), (byte)((colorIndex3 >> 0x18) & 0xff)),

                                    index1 = vertexIndex++,
                                    index2 = vertexIndex++,
                                    index3 = vertexIndex++
                                };

                                // Faces are appended in file order, so face k matches the k-th
                                // group of nine ints.
                                stlData.faces.Add(faceData);

                                MinimumVector(ref vBoundMin, faceData.vertex1, faceData.vertex2, faceData.vertex3);
                                MaximumVector(ref vBoundMax, faceData.vertex1, faceData.vertex2, faceData.vertex3);

                                stlData.vBoundMin = vBoundMin;
                                stlData.vBoundMax = vBoundMax;
                            }
                            // Both tables are cleared once all faces have copied their values.
                            vertices2.Clear();
                            uvCoords.Clear();
                            break;
                        case SMDModelType.OBJ:
                            List<Vector3> vertices3 = new List<Vector3>();

                            // The OBJ layout is the vertex table, then the uv table as in PLY,
                            // then six int32 per face (24 bytes): three vertex and three uv
                            // indices, with no color.
                            int vertecsCount3 = br.ReadInt32();

                            for (int v = 0; v < vertecsCount3; ++v)
                            {
                                vertices3.Add(new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle()));
                            }

                            List<Vector2> uvCoords2 = new List<Vector2>();

                            int uvCount2 = br.ReadInt32();

                            for (int v = 0; v < uvCount2; ++v)
                            {
                                uvCoords2.Add(new Vector2(br.ReadSingle(), br.ReadSingle()));
                            }

                            // A uv index past uvCoords2 throws just like a bad vertex index and
                            // ends in the catch below.
                            for (int i = 0; i < stlData.faceCount; ++i)
                            {
                                newVertexIndex1 = br.ReadInt32();
                                newVertexIndex2 = br.ReadInt32();
                                newVertexIndex3 = br.ReadInt32();

                                uvIndex1 = br.ReadInt32();
                                uvIndex2 = br.ReadInt32();
                                uvIndex3 = br.ReadInt32();

                                STLFaceData faceData = new STLFaceData
                                {
                                    vertex1 = vertices3[newVertexIndex1],
                                    vertex2 = vertices3[newVertexIndex2],
                                    vertex3 = vertices3[newVertexIndex3],

                                    uv1 = uvCoords2[uvIndex1],
                                    uv2 = uvCoords2[uvIndex2],
                                    uv3 = uvCoords2[uvIndex3],

                                    color1 = new Color32(0, 0, 0, 0),
                                    color2 = new Color32(0, 0, 0, 0),
                                    color3 = new Color32(0, 0, 0, 0),

                                    index1 = vertexIndex++,
                                    index2 = vertexIndex++,
                                    index3 = vertexIndex++
                                };

                                stlData.faces.Add(faceData);

                                MinimumVector(ref vBoundMin, faceData.vertex1, faceData.vertex2, faceData.vertex3);
                                MaximumVector(ref vBoundMax, faceData.vertex1, faceData.vertex2, faceData.vertex3);

                                stlData.vBoundMin = vBoundMin;
                                stlData.vBoundMax = vBoundMax;
                            }
                            vertices3.Clear();
                            uvCoords2.Clear();
                            break;
                    }

                }
            }
            catch (Exception e)
            {
                // Any failure, including an out-of-range index or a body shorter than the counts
                // claim, returns null instead of a partial model.
                Debug.Log("smd3 load fail : " + Environment.TickCount.ToString() + " / " + e.Message);
                return null;
            }

            return stlData;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Cast 모델 로딩 함수 ver.1o1
        /// </summary>
        /// <param name="orderNo">오더번호</param>
        /// <param name="projFileName">프로젝트 파일명</param>
        /// <param name="fileName">모델 파일명</param>
        /// <param name="offsetPos">오프셋 좌표[오프셋 값은 서버 프로젝트 파일에서 로딩]</param>
        /// <param name="texMat">텍스쳐 머터리얼</param>
        /// <param name="verMat">버텍스 머터리얼</param>
        /// <param name="stlMat">STL 머터리얼</param>
        /// <param name="call">Cast 모델 로드 후 콜백함수</param>
        public void CastModelLoadBytes(string orderNo, string projFileName, string fileName, Vector3 offsetPos, Material texMat, Material verMat, Material stlMat, Action<FileLoadState, Material> call)
        {
            // Any empty argument ends the load at once with LOAD_FAIL and no material, before any
            // file access.
            if (string.IsNullOrEmpty(orderNo) || string.IsNullOrEmpty(projFileName) || string.IsNullOrEmpty(fileName))
            {
                if (call != null) { call(FileLoadState.LOAD_FAIL, null); }
                return;
            }

            // 모델 헤더 데이터 받아오기 [프로젝트 다운로드할 때 서버에 프로젝트 패키지 CS모델 정보 저장해 놨음 --> PatientDataInfo.SetCSModelPackInfoList()]
            ModelPackHeader getHeader = null;

            // The header is keyed by fileName, while projFileName only names the pack file on
            // disk; a missing key fails without reading the file.
            if (!_projSTLPackHeaders.TryGetValue(fileName, out getHeader))
            {
                if (call != null) { call(FileLoadState.LOAD_FAIL, null); }
                return;
            }

            // 패키지 경로 만들어 주기
            System.Text.StringBuilder path = new System.Text.StringBuilder();
            // The path is root + "PROJECT/" + orderNo + "/m_" + projFileName + ".smd"; for orderNo
            // "A1" and projFileName "p" that ends in "PROJECT/A1/m_p.smd".
            path.Append(FilePath.GetPersistentPath());
            path.Append("PROJECT/");
            path.Append(orderNo);
            path.Append("/");
            path.Append("m_");
            path.Append(projFileName);
            path.Append(".smd");
            // The persistent copy wins when present; otherwise the streaming-assets path is used
            // without another existence check, so a missing file throws in ReadAllBytes and ends
            // in the catch.
            if (!System.IO.File.Exists(path.ToString()))
            {
                path.Remove(0, path.Length);
                path.Append(FilePath.GetStreamingAssetsPath());
                path.Append("PROJECT/");
                path.Append(orderNo);
                path.Append("/");
                path.Append("m_");
                path.Append(projFileName);
                path.Append(".smd");
            }

            bool isSuccess = false;
            Material mat = null;

            try
            {
                // The whole pack is read into memory; the body parsers seek inside it using the
                // header's startIndex.
                byte[] readBytes = System.IO.File.ReadAllBytes(path.ToString());
                byte[] bytes = null;

                // A first int32 of zero marks a pack that goes through CheckMD5ofSMDorCTD, which
                // also outputs the bytes to parse; any other value means the file is parsed as
                // read. A file shorter than 4 bytes throws here.
                if (BitConverter.ToInt32(readBytes, 0) == 0)
                {
                    if (!CryptoEX.CheckMD5ofSMDorCTD(readBytes, out bytes))
                    {
                        // A failed hash check returns at once with HASHING_FAIL, so the
                        // Resources.UnloadUnusedAssets call at the end is not reached.
                        if (call != null) { call(FileLoadState.HASHING_FAIL, null); }
                        return;
                    }
                }
                else
                {
                    bytes = readBytes;
                }

                // 모델 텍스쳐 로딩
                SMDTextureLoadBytes(orderNo, projFileName, getHeader.texture, (loadState, tex2D) =>
                {
                    // A loaded texture gets a copy of texMat with that texture. Without one, PLY
                    // models get a copy of verMat because their faces carry vertex colors, and
                    // every other type gets a copy of stlMat. Instantiate gives a new material, so
                    // the passed-in materials are not changed.
                    if (loadState == FileLoadState.SUCCESS && tex2D != null)
                    {
                        mat = UnityEngine.Object.Instantiate<Material>(texMat);
                        mat.mainTexture = tex2D;
                    }
                    else
                    {
                        switch (getHeader.type)
                        {
                            case SMDModelType.PLY:
                                mat = UnityEngine.Object.Instantiate<Material>(verMat);
                                break;
                            default:
                                mat = UnityEngine.Object.Instantiate<Material>(stlMat);
                                break;
                        }
                    }
                });

                #region 모델 파일 바디 파싱
                STLData stlData = null;

                // The header version is folded into one number: verHigh 1 and verLow 2 give 102,
                // and verHigh 1 with verLow 1 gives 101.
                uint arrangeNum = getHeader.verHigh * 100 + getHeader.verLow;

                // 버텍스 인덱스로 모델링된 SMD 파일
                if (arrangeNum >= 102)
                {
                    // Any version of 102 or more (for example 103 or 200) uses the vertex-indexed
                    // layout.
                    stlData = IsVertexIndexedSMDPackBodyParsing(bytes, getHeader, offsetPos);
                }
                // STL BODY 파싱
                else if (arrangeNum >= 101)
                {
                    // Exactly 101 uses the per-face layout chosen by header.type.
                    stlData = ParseSMDPackBody(bytes, getHeader, offsetPos);
                }
                else
                {
                    // Anything below 101 uses the 50-byte STL record layout with normals, whatever
                    // header.type says.
                    stlData = ParseSMDPackBody(bytes, (uint)getHeader.faceCount, getHeader.startIndex, offsetPos);
                }

                // If the chosen parser returned null, reading its bounds throws
                // NullReferenceException, which the catch below logs, so the callback reports
                // LOAD_FAIL.
                _projCastDataInfo.vBoundMin = stlData.vBoundMin;
                _projCastDataInfo.vBoundMax = stlData.vBoundMax;

                // 모델 파일 생성
                isSuccess = MeshEX.Create3DModel(stlData, _projCastDataInfo.castModel.transform, mat, true);
                #endregion
            }
            catch (Exception e)
            {
                // isSuccess stays false here, but mat may already have been created and is still
                // passed to the callback.
                Debug.Log("CastModelLoadBytes fail ! : " + e.Message);
            }

            // The callback runs once on every path except the early returns above, with SUCCESS
            // only when Create3DModel reported success.
            if (call != null) { call(isSuccess ? FileLoadState.SUCCESS : FileLoadState.LOAD_FAIL, mat); }

            // Unloading runs after the callback, so assets the callback still references are kept.
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// 길항 접촉 상대치 모델 로딩 함수 ver.1o1
        /// </summary>
        /// <param name="orderNo">오더번호</param>
        /// <param name="projFileName">프로젝트 파일명</param>
        /// <param name="fileName">모델 파일명</param>
        /// <param name="offsetPos">오프셋 좌표[오프셋 값은 서버 프로젝트 파일에서 로딩]</param>
        /// <param name="texMat">텍스쳐 머터리얼</param>
        /// <param name="verMat">버텍스 머터리얼</param>
        /// <param name="stlMat">STL 머터리얼</param>
        /// <param name="call">Cast 모델 로드 후 콜백함수</param>
        public void AntagonistModelLoadBytes(string orderNo, string projFileName, string fileName, Vector3 offsetPos, Material texMat, Material verMat, Material stlMat, Action<FileLoadState, Material> call)
        {
            // The same guard as in CastModelLoadBytes: an empty argument reports LOAD_FAIL with no
            // material.
            if (string.IsNullOrEmpty(orderNo) || string.IsNullOrEmpty(projFileName) || string.IsNullOrEmpty(fileName))
            {
                if (call != null) { call(FileLoadState.LOAD_FAIL, null); }
                return;
            }

            // 모델 헤더 데이터 받아오기 [프로젝트 다운로드할 때 서버에 프로젝트 패키지 CS모델 정보 저장해 놨음 --> PatientDataInfo.SetCSModelPackInfoList()]
            ModelPackHeader getHeader = null;
            // The antagonist header comes from the same _projSTLPackHeaders table as the cast
            // model, looked up by fileName.
            if (!_projSTLPackHeaders.TryGetValue(fileName, out getHeader))
            {
                if (call != null) { call(FileLoadState.LOAD_FAIL, null); }
                return;
            }

            // 패키지 경로 만들어 주기
            System.Text.StringBuilder path = new System.Text.StringBuilder();
            // The path rule and the persistent-then-streaming fallback are the same as for the
            // cast model, so both can come from one pack file.
            path.Append(FilePath.GetPersistentPath());
            path.Append("PROJECT/");
            path.Append(orderNo);
            path.Append("/");
            path.Append("m_");
            path.Append(projFileName);
            path.Append(".smd");
            if (!System.IO.File.Exists(path.ToString()))
            {
                path.Remove(0, path.Length);
                path.Append(FilePath.GetStreamingAssetsPath());
                path.Append("PROJECT/");
                path.Append(orderNo);
                path.Append("/");
                path.Append("m_");
                path.Append(projFileName);
                path.Append(".smd");
            }

            bool isSuccess = false;
            Material mat = null;

            try
            {
                // The pack is read fully; a missing or unreadable file throws and ends in the
                // catch with LOAD_FAIL.
                byte[] readBytes = System.IO.File.ReadAllBytes(path.ToString());
                byte[] bytes = null;

                // A leading zero int32 again selects the MD5-checked path, and a failed check
                // returns HASHING_FAIL without unloading assets.
                if (BitConverter.ToInt32(readBytes, 0) == 0)
                {
                    if (!CryptoEX.CheckMD5ofSMDorCTD(readBytes, out bytes))
                    {
                        if (call != null) { call(FileLoadState.HASHING_FAIL, null); }
                        return;
                    }
                }
                else
                {
                    bytes = readBytes;
                }

                // 모델 텍스쳐 로딩
                SMDTextureLoadBytes(orderNo, projFileName, getHeader.texture, (loadState, tex2D) =>
                {
                    // Material choice follows the same rule as the cast model: textured copy, else
                    // a vertex-color copy for PLY, else the STL copy.
                    if (loadState == FileLoadState.SUCCESS && tex2D != null)
                    {
                        mat = UnityEngine.Object.Instantiate<Material>(texMat);
                        mat.mainTexture = tex2D;
                    }
                    else
                    {
                        switch (getHeader.type)
                        {
                            case SMDModelType.PLY:
                                mat = UnityEngine.Object.Instantiate<Material>(verMat);
                                break;
                            default:
                                mat = UnityEngine.Object.Instantiate<Material>(stlMat);
                                break;
                        }
                    }

                });

                #region 모델 파일 바디 파싱
                STLData stlData = null;
                // The same version number picks the parser: 102 and up indexed, 101 per-face by
                // type, lower the 50-byte STL layout.
                uint arrangeNum = getHeader.verHigh * 100 + getHeader.verLow;

                // 버텍스 인덱스로 모델링된 SMD 파일
                if (arrangeNum >= 102)
                {
                    // The result is written to the antagonist slot of _projectEZWaxupDataInfo
                    // rather than to _projCastDataInfo.
                    stlData = IsVertexIndexedSMDPackBodyParsing(bytes, getHeader, offsetPos);
                }
                // STL BODY 파싱
                else if (arrangeNum >= 101)
                {
                    stlData = ParseSMDPackBody(bytes, getHeader, offsetPos);
                }
                else
                {
                    stlData = ParseSMDPackBody(bytes, (uint)getHeader.faceCount, getHeader.startIndex, offsetPos);
                }

                // A null parse result throws on this line and is reported as LOAD_FAIL through the
                // catch.
                _projectEZWaxupDataInfo.antagonist.vBoundMin = stlData.vBoundMin;
                _projectEZWaxupDataInfo.antagonist.vBoundMax = stlData.vBoundMax;
                // 모델 파일 생성
                isSuccess = MeshEX.Create3DModel(stlData, _projectEZWaxupDataInfo.antagonist.castModel.transform, mat, true);
                #endregion
            }
            catch (Exception e)
            {
                // The exception message is logged; isSuccess stays false.
                Debug.Log("AntagonistModelLoadBytes fail ! : " + e.Message);
            }

            // The callback gets LOAD_FAIL together with any material that was already created.
            if (call != null) { call(isSuccess ? FileLoadState.SUCCESS : FileLoadState.LOAD_FAIL, mat); }

            // Unused assets are released after the callback has run.
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// 왁스업 모델 로딩
        /// </summary>
        /// <param name="orderNo">오더번호</param>
        /// <param name="fileName">모델 파일명</param>
        /// <param name="offsetPos">오프셋 좌표[오프셋 값은 서버 프로젝트 파일에서 로딩]</param>
        /// <param name="texMat">텍스쳐 머터리얼</param>
        /// <param name="verMat">버텍스 머터리얼</param>
        /// <param name="stlMat">STL 머터리얼</param>
        /// <param name="waxupTrasnform">왁스업 트랜스폼</param>
        /// <param name="call">Cast 모델 로드 후 콜백함수</param>
        public void WaxupModelLoadBytes(string orderNo, string projFileName, string fileName, Vector3 offsetPos, Material texMat, Material verMat, Material stlMat, Transform waxupTrasnform, Action<FileLoadState, Material> call)
        {
            // Same argument guard as the other loaders; the waxup transform itself is not checked
            // here.
            if (string.IsNullOrEmpty(orderNo) || string.IsNullOrEmpty(projFileName) || string.IsNullOrEmpty(fileName))
            {
                if (call != null) { call(FileLoadState.LOAD_FAIL, null); }
                return;
            }

            // 모델 헤더 데이터 받아오기 [프로젝트 다운로드할 때 서버에 프로젝트 패키지 CS모델 정보 저장해 놨음 --> PatientDataInfo.SetCSModelPackInfoList()]
            ModelPackHeader getHeader = null;
            // The waxup model's header also comes from _projSTLPackHeaders, looked up by fileName.
            if (!_projSTLPackHeaders.TryGetValue(fileName, out getHeader))
            {
                if (call != null) { call(FileLoadState.LOAD_FAIL, null); }
                return;
            }

            // 패키지 경로 만들어 주기
            System.Text.StringBuilder path = new System.Text.StringBuilder();
            // The same path rule is used: the persistent pack first, then the streaming-assets
            // pack.
            path.Append(FilePath.GetPersistentPath());
            path.Append("PROJECT/");
            path.Append(orderNo);
            path.Append("/");
            path.Append("m_");
            path.Append(projFileName);
            path.Append(".smd");
            if (!System.IO.File.Exists(path.ToString()))
            {
                path.Remove(0, path.Length);
                path.Append(FilePath.GetStreamingAssetsPath());
                path.Append("PROJECT/");
                path.Append(orderNo);
                path.Append("/");
                path.Append("m_");
                path.Append(projFileName);
                path.Append(".smd");
            }

            bool isSuccess = false;
            Material mat = null;

            try
            {
                byte[] readBytes = System.IO.File.ReadAllBytes(path.ToString());
                byte[] bytes = null;

                // A leading zero int32 means the bytes come from CheckMD5ofSMDorCTD; otherwise the
                // file is parsed as read.
                if (BitConverter.ToInt32(readBytes, 0) == 0)
                {
                    if (!CryptoEX.CheckMD5ofSMDorCTD(readBytes, out bytes))
                    {
                        // A hash failure returns early with HASHING_FAIL and skips the final
                        // unload.
                        if (call != null) { call(FileLoadState.HASHING_FAIL, null); }
                        return;
                    }
                }
                else
                {
                    bytes = readBytes;
                }

                // 모델 텍스쳐 로딩
                SMDTextureLoadBytes(orderNo, projFileName, getHeader.texture, (loadState, tex2D) =>
                {
                    // Same material rule as the other loaders, based on texture success and
                    // header.type.
                    if (loadState == FileLoadState.SUCCESS && tex2D != null)
                    {
                        mat = UnityEngine.Object.Instantiate<Material>(texMat);
                        mat.mainTexture = tex2D;
                    }
                    else
                    {
                        switch (getHeader.type)
                        {
                            case SMDModelType.PLY:
                                mat = UnityEngine.Object.Instantiate<Material>(verMat);
                                break;
                            default:
                                mat = UnityEngine.Object.Instantiate<Material>(stlMat);
                                break;
                        }
                    }

                });

                #region 모델 파일 바디 파싱
                STLData stlData = null;
                // Version 102 and up uses indexed parsing, 101 per-face by type, and lower
                // versions the legacy STL layout.
                uint arrangeNum = getHeader.verHigh * 100 + getHeader.verLow;

                // 버텍스 인덱스로 모델링된 SMD 파일
                if (arrangeNum >= 102)
                {
                    stlData = IsVertexIndexedSMDPackBodyParsing(bytes, getHeader, offsetPos);
                }
                // STL BODY 파싱
                else if (arrangeNum >= 101)
                {
                    stlData = ParseSMDPackBody(bytes, getHeader, offsetPos);
                }
                else
                {

                    // The legacy overload is given faceCount and startIndex directly and never
                    // looks at header.type.
                    stlData = ParseSMDPackBody(bytes, (uint)getHeader.faceCount, getHeader.startIndex, offsetPos);
                }

                // 모델 파일 생성
                isSuccess = MeshEX.Create3DModel(stlData, waxupTrasnform, mat, true);

                #endregion
            }
            catch (Exception e)
            {
                // Unlike the other loaders, no bounds are stored, so the result of parsing only
                // reaches Create3DModel with the caller's waxupTrasnform.
                Debug.Log("WaxupModelLoadBytes fail ! : " + e.Message);
            }

            // The callback runs before the unload; SUCCESS depends only on Create3DModel's result.
            if (call != null) { call(isSuccess ? FileLoadState.SUCCESS : FileLoadState.LOAD_FAIL, mat); }
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// 임플란트 모델 헤더 파싱 함수 ver.1o1
        /// </summary>
        /// <param name="assetBytes">STL 바이트 데이터</param>
        /// <param name="brandData">임플란트 브랜드 데이터</param>
        /// <returns>임플란트 모델 헤더 파싱 함수 ver.1o1</returns>
        private bool IsImplantModelPackHeaderParsing(byte[] assetBytes, ImplantBrandData brandData)
        {
            // A null or empty buffer, or no brand to fill, returns false without touching
            // brandData.
            if (assetBytes == null || assetBytes.Length == 0 || brandData == null)
            {
                return false;
            }

            int headerCount = 0;
            byte[] fileNameBytes = null;
            byte[] titleBytes = null;
            string fileName = string.Empty;

            // The brand's table is cleared before parsing, so a failed parse leaves only the
            // entries read before the failure.
            brandData.modelPackHeaders.Clear();

            try
            {
                using (BinaryReader br = new BinaryReader(new System.IO.MemoryStream(assetBytes), System.Text.Encoding.ASCII))
                {
                    // On a fresh stream these seeks go to byte 8 and then 12, so headerCount is
                    // the int32 at byte 12 and entries begin at byte 16.
                    br.BaseStream.Seek(0x8, System.IO.SeekOrigin.Current);
                    br.BaseStream.Seek(0x4, System.IO.SeekOrigin.Current);
                    // A zero or negative count runs no entries and returns true with an empty
                    // table.
                    headerCount = br.ReadInt32();

                    for (int i = 0; i < headerCount; ++i)
                    {
                        ModelPackHeader getHeader = new ModelPackHeader();
                        // Each entry is PackNameSize bytes of name, 40 bytes of title, 8 skipped
                        // bytes, faceCount, startIndex, then 4 more skipped bytes: PackNameSize +
                        // 60 bytes in all.
                        fileNameBytes = br.ReadBytes(PackNameSize);
                        fileName = System.Text.Encoding.UTF8.GetString(fileNameBytes);
                        // Trim removes padding at both ends and Split keeps only the text before
                        // the first NUL left inside; for "abc\0xy\0\0", Trim gives "abc\0xy" and
                        // Split gives "abc".
                        fileName = fileName.Trim(' ', '\r', '\n', '\0');
                        fileName = fileName.Split('\0')[0];

                        // The title is a fixed 40-byte UTF-8 field, cleaned the same way as the
                        // name.
                        titleBytes = br.ReadBytes(40);
                        getHeader.title = System.Text.Encoding.UTF8.GetString(titleBytes);
                        getHeader.title = getHeader.title.Trim(' ', '\r', '\n', '\0');
                        getHeader.title = getHeader.title.Split('\0')[0];

                        // These two 4-byte skips step over fields this parser does not store.
                        br.BaseStream.Seek(4, System.IO.SeekOrigin.Current);

                        br.BaseStream.Seek(0x4, System.IO.SeekOrigin.Current);
                        // faceCount and startIndex are the values the body parsers later use to
                        // find and size this model's faces.
                        getHeader.faceCount = br.ReadInt32();
                        getHeader.startIndex = br.ReadInt32();

                        br.BaseStream.Seek(0x4, System.IO.SeekOrigin.Current);

                        // Only title, faceCount and startIndex are filled here; the entry is
                        // stored under its cleaned file name.
                        brandData.modelPackHeaders.Add(fileName, getHeader);
                    }
                }
            }
            catch (Exception e)
            {
                // Any read failure, such as a count that runs past the end of the buffer, logs and
                // returns false, keeping the entries already added.
                Debug.Log("implant model pack load fail : " + Environment.TickCount.ToString() + " / " + e.Message);
                return false;
            }

            return true;
        }
        #endregion
    }
}
