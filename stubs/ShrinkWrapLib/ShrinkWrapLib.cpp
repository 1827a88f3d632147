// Stands in for the native ShrinkWrapLib: the VDB_* functions part 019 calls, over Debian's OpenVDB.
#include <atomic>
#include <string>
#include <vector>
#include <openvdb/openvdb.h>
#include <openvdb/tools/Composite.h>
#include <openvdb/tools/LevelSetFilter.h>
#include <openvdb/tools/MeshToVolume.h>
#include <openvdb/tools/ParticlesToLevelSet.h>
#include <openvdb/tools/VolumeToMesh.h>

using openvdb::FloatGrid;
using openvdb::Vec3s;
using openvdb::Vec4I;

#define EXPORT extern "C" __attribute__((visibility("default")))

// Quads and triangles; a triangle has INVALID_IDX in its fourth slot. Vertices are in index space
// (world position divided by the voxel size given with them).
struct FloatMesh
{
  std::vector<Vec3s> vertices;
  std::vector<Vec4I> faces;
  bool closed = false;
};

// Set from any thread by VDB_Interrupter_Interrupt; polled by the running operation.
struct Interrupter : openvdb::util::NullInterrupter
{
  std::atomic<bool> interrupted{false};
  bool wasInterrupted(int) override { return interrupted.load(); }
};

static openvdb::util::NullInterrupter s_null_interrupter;

static openvdb::util::NullInterrupter& InterrupterOf(Interrupter* intr)
{
  if (intr) return *intr;
  return s_null_interrupter;
}

static void Initialize()
{
  static bool done = (openvdb::initialize(), true);
  (void)done;
}

// Particle list read by ParticlesToLevelSet: one radius for all points or one per point.
struct Particles
{
  using PosType = openvdb::Vec3R;
  const double* points;
  size_t count;
  const double* radii;
  size_t radius_count;
  size_t size() const { return count; }
  void getPos(size_t n, openvdb::Vec3R& xyz) const { xyz = openvdb::Vec3R(points[3 * n], points[3 * n + 1], points[3 * n + 2]); }
  void getPosRad(size_t n, openvdb::Vec3R& xyz, openvdb::Real& radius) const
  {
    getPos(n, xyz);
    radius = radii[radius_count == 1 ? 0 : n];
  }
};

// ---- strings (UTF-16, as the caller reads them) ----

EXPORT std::u16string* VDB_String_New() { return new std::u16string(); }
EXPORT void VDB_String_Delete(std::u16string* s) { delete s; }
EXPORT const char16_t* VDB_String_Get(const std::u16string* s) { return s ? s->c_str() : nullptr; }

static void SetString(std::u16string* s, const std::string& text)
{
  if (s) s->assign(text.begin(), text.end());
}

// ---- interrupter ----

EXPORT Interrupter* VDB_Interrupter_New() { return new Interrupter(); }
EXPORT void VDB_Interrupter_Delete(Interrupter* intr) { delete intr; }
EXPORT void VDB_Interrupter_Interrupt(Interrupter* intr) { if (intr) intr->interrupted = true; }

// ---- float mesh ----

EXPORT int VDB_FloatMesh_InvalidIndex() { return static_cast<int>(openvdb::util::INVALID_IDX); }

EXPORT FloatMesh* VDB_FloatMesh_New(const FloatMesh* source) { return source ? new FloatMesh(*source) : new FloatMesh(); }
EXPORT void VDB_FloatMesh_Delete(FloatMesh* mesh) { delete mesh; }
EXPORT void VDB_FloatMesh_SetClosed(FloatMesh* mesh, bool closed) { if (mesh) mesh->closed = closed; }
EXPORT int VDB_FloatMesh_VertexCount(const FloatMesh* mesh) { return mesh ? static_cast<int>(mesh->vertices.size()) : 0; }
EXPORT int VDB_FloatMesh_FaceCount(const FloatMesh* mesh) { return mesh ? static_cast<int>(mesh->faces.size()) : 0; }
// The stand-in keeps no vertex colours.
EXPORT int VDB_FloatMesh_VertexColorCount(const FloatMesh*) { return 0; }

EXPORT void VDB_FloatMesh_AddVertices(FloatMesh* mesh, int count, const float* xyz, double voxelSize)
{
  if (!mesh || voxelSize <= 0) return;
  for (int i = 0; i + 2 < count; i += 3)
    mesh->vertices.push_back(Vec3s(float(xyz[i] / voxelSize), float(xyz[i + 1] / voxelSize), float(xyz[i + 2] / voxelSize)));
}

// Four indices a face; a fourth index equal to the third marks a triangle.
EXPORT void VDB_FloatMesh_AddFaces(FloatMesh* mesh, int count, const int* abcd)
{
  if (!mesh) return;
  for (int i = 0; i + 3 < count; i += 4)
  {
    Vec4I f(abcd[i], abcd[i + 1], abcd[i + 2], abcd[i + 3]);
    if (f[3] == f[2] || abcd[i + 3] < 0) f[3] = openvdb::util::INVALID_IDX;
    mesh->faces.push_back(f);
  }
}

EXPORT bool VDB_FloatMesh_IsValid(const FloatMesh* mesh, std::u16string* log)
{
  if (!mesh) { SetString(log, "No mesh."); return false; }
  if (mesh->vertices.empty() || mesh->faces.empty()) { SetString(log, "Mesh has no vertices or no faces."); return false; }
  const openvdb::Index n = static_cast<openvdb::Index>(mesh->vertices.size());
  for (size_t i = 0; i < mesh->faces.size(); i++)
  {
    const Vec4I& f = mesh->faces[i];
    if (f[0] >= n || f[1] >= n || f[2] >= n || (f[3] != openvdb::util::INVALID_IDX && f[3] >= n))
    {
      SetString(log, "Face " + std::to_string(i) + " has a vertex index out of range.");
      return false;
    }
  }
  return true;
}

EXPORT void VDB_FloatMesh_ScaleVertices(FloatMesh* mesh, double scale)
{
  if (!mesh) return;
  for (auto& v : mesh->vertices) v *= float(scale);
}

EXPORT bool VDB_FloatMesh_GetVertices(const FloatMesh* mesh, int count, float* xyz)
{
  if (!mesh || count != 3 * static_cast<int>(mesh->vertices.size())) return false;
  for (size_t i = 0; i < mesh->vertices.size(); i++)
    for (int k = 0; k < 3; k++) xyz[3 * i + k] = mesh->vertices[i][k];
  return true;
}

EXPORT bool VDB_FloatMesh_GetFaces(const FloatMesh* mesh, int count, int* abcd)
{
  if (!mesh || count != 4 * static_cast<int>(mesh->faces.size())) return false;
  for (size_t i = 0; i < mesh->faces.size(); i++)
    for (int k = 0; k < 4; k++) abcd[4 * i + k] = static_cast<int>(mesh->faces[i][k]);
  return true;
}

// ---- float grid ----

static FloatGrid* Release(FloatGrid::Ptr grid)
{
  // The caller owns the returned grid, which takes over the tree of the one made here.
  return grid ? new FloatGrid(*grid, openvdb::ShallowCopy()) : nullptr;
}

EXPORT FloatGrid* VDB_FloatGrid_New(const FloatGrid* source)
{
  Initialize();
  // An empty grid is a level set with nothing inside: every value is the outside background.
  return source ? new FloatGrid(*source) : new FloatGrid(3.0f);
}

EXPORT void VDB_FloatGrid_Delete(FloatGrid* grid) { delete grid; }

// 16 values in column order (each four one column of the host's column-vector matrix), which read
// row by row is the row-vector matrix OpenVDB uses.
EXPORT bool VDB_FloatGrid_Transform(FloatGrid* grid, int count, const double* m)
{
  if (!grid || count != 16) return false;
  try
  {
    grid->transform().postMult(openvdb::Mat4d(m));
    return true;
  }
  catch (const std::exception&) { return false; }
}

EXPORT FloatGrid* VDB_FloatGrid_CreateFromMesh(const FloatMesh* mesh, double voxelSize, double exteriorBandWidth, double interiorBandWidth, unsigned int flags, Interrupter* intr)
{
  Initialize();
  if (!mesh || voxelSize <= 0) return nullptr;
  try
  {
    auto xform = openvdb::math::Transform::createLinearTransform(voxelSize);
    openvdb::tools::QuadAndTriangleDataAdapter<Vec3s, Vec4I> adapter(mesh->vertices, mesh->faces);
    auto grid = openvdb::tools::meshToVolume<FloatGrid>(InterrupterOf(intr), adapter, *xform,
      float(exteriorBandWidth), float(interiorBandWidth), int(flags));
    if (intr && intr->interrupted) return nullptr;
    return Release(grid);
  }
  catch (const std::exception&) { return nullptr; }
}

// count and radiusCount count doubles: three a point, and one radius for all or one a point.
EXPORT FloatGrid* VDB_FloatGrid_CreateFromPoints(int count, const double* points, int radiusCount, const double* radii, double voxelSize, double halfWidth, Interrupter* intr)
{
  Initialize();
  if (voxelSize <= 0 || count < 3 || radiusCount < 1) return nullptr;
  if (radiusCount != 1 && radiusCount != count / 3) return nullptr;
  try
  {
    auto grid = openvdb::createLevelSet<FloatGrid>(voxelSize, halfWidth);
    Particles particles{points, size_t(count / 3), radii, size_t(radiusCount)};
    openvdb::tools::ParticlesToLevelSet<FloatGrid, void, openvdb::util::NullInterrupter> raster(*grid, &InterrupterOf(intr));
    raster.rasterizeSpheres(particles);
    raster.finalize(true);
    if (intr && intr->interrupted) return nullptr;
    return Release(grid);
  }
  catch (const std::exception&) { return nullptr; }
}

// The offset is a world distance; a positive offset grows the volume.
EXPORT bool VDB_FloatGrid_Offset(FloatGrid* grid, double offset, Interrupter* intr)
{
  if (!grid) return false;
  try
  {
    openvdb::tools::LevelSetFilter<FloatGrid> filter(*grid, &InterrupterOf(intr));
    filter.offset(float(-offset));
    return !(intr && intr->interrupted);
  }
  catch (const std::exception&) { return false; }
}

// Smooth types: 0 Gaussian, 1 Laplacian, 2 mean, 3 mean curvature, 4 median; width in voxels.
EXPORT bool VDB_FloatGrid_Smooth(FloatGrid* grid, unsigned int type, int iterations, int width, Interrupter* intr)
{
  if (!grid || type > 4) return false;
  try
  {
    openvdb::tools::LevelSetFilter<FloatGrid> filter(*grid, &InterrupterOf(intr));
    for (int i = 0; i < iterations && !(intr && intr->interrupted); i++)
    {
      switch (type)
      {
        case 0: filter.gaussian(width); break;
        case 1: filter.laplacian(); break;
        case 2: filter.mean(width); break;
        case 3: filter.meanCurvature(); break;
        case 4: filter.median(width); break;
      }
    }
    return !(intr && intr->interrupted);
  }
  catch (const std::exception&) { return false; }
}

// In-place booleans change only the first grid: the second is copied, as OpenVDB empties it. Both
// grids need the same voxel size; the copying booleans resample the second grid when they differ.
EXPORT bool VDB_FloatGrid_BooleanUnion(FloatGrid* grid, const FloatGrid* other)
{
  if (!grid || !other) return false;
  try
  {
    auto copy = other->deepCopy();
    openvdb::tools::csgUnion(*grid, *copy);
    return true;
  }
  catch (const std::exception&) { return false; }
}

EXPORT bool VDB_FloatGrid_BooleanDifference(FloatGrid* grid, const FloatGrid* other)
{
  if (!grid || !other) return false;
  try
  {
    auto copy = other->deepCopy();
    openvdb::tools::csgDifference(*grid, *copy);
    return true;
  }
  catch (const std::exception&) { return false; }
}

EXPORT bool VDB_FloatGrid_BooleanIntersection(FloatGrid* grid, const FloatGrid* other)
{
  if (!grid || !other) return false;
  try
  {
    auto copy = other->deepCopy();
    openvdb::tools::csgIntersection(*grid, *copy);
    return true;
  }
  catch (const std::exception&) { return false; }
}

EXPORT FloatGrid* VDB_FloatGrid_CreateFromBooleanUnion(const FloatGrid* a, const FloatGrid* b)
{
  if (!a || !b) return nullptr;
  try { return Release(openvdb::tools::csgUnionCopy(*a, *b)); }
  catch (const std::exception&) { return nullptr; }
}

EXPORT FloatGrid* VDB_FloatGrid_CreateFromBooleanDifference(const FloatGrid* a, const FloatGrid* b)
{
  if (!a || !b) return nullptr;
  try { return Release(openvdb::tools::csgDifferenceCopy(*a, *b)); }
  catch (const std::exception&) { return nullptr; }
}

EXPORT FloatGrid* VDB_FloatGrid_CreateFromBooleanIntersection(const FloatGrid* a, const FloatGrid* b)
{
  if (!a || !b) return nullptr;
  try { return Release(openvdb::tools::csgIntersectionCopy(*a, *b)); }
  catch (const std::exception&) { return nullptr; }
}

// Mesh vertices come out in world space.
static FloatMesh* ToFloatMesh(std::vector<Vec3s>& points, std::vector<openvdb::Vec3I>& triangles, std::vector<Vec4I>& quads)
{
  auto mesh = new FloatMesh();
  mesh->closed = true;
  mesh->vertices.swap(points);
  for (auto& t : triangles) mesh->faces.push_back(Vec4I(t[0], t[1], t[2], openvdb::util::INVALID_IDX));
  for (auto& q : quads) mesh->faces.push_back(q);
  return mesh;
}

EXPORT FloatMesh* VDB_FloatGrid_GetUniformFloatMesh(const FloatGrid* grid, double isovalue)
{
  if (!grid) return nullptr;
  std::vector<Vec3s> points;
  std::vector<openvdb::Vec3I> triangles;
  std::vector<Vec4I> quads;
  try { openvdb::tools::volumeToMesh(*grid, points, quads, isovalue); }
  catch (const std::exception&) { return nullptr; }
  return ToFloatMesh(points, triangles, quads);
}

EXPORT FloatMesh* VDB_FloatGrid_GetAdaptiveFloatMesh(const FloatGrid* grid, double isovalue, double adaptivity, bool relaxDisorientedTriangles)
{
  if (!grid) return nullptr;
  std::vector<Vec3s> points;
  std::vector<openvdb::Vec3I> triangles;
  std::vector<Vec4I> quads;
  try { openvdb::tools::volumeToMesh(*grid, points, triangles, quads, isovalue, adaptivity, relaxDisorientedTriangles); }
  catch (const std::exception&) { return nullptr; }
  return ToFloatMesh(points, triangles, quads);
}
