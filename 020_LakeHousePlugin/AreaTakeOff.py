"""Area take-off of the lake house: floor area of each room, each level and the whole house."""

# The plan: for each level, each room as its outline, corner points (x, y) in metres in order.
PLAN = {
    "Ground floor": {
        "Living": [(0.0, 0.0), (7.5, 0.0), (7.5, 5.2), (0.0, 5.2)],
        "Kitchen": [(7.5, 0.0), (11.0, 0.0), (11.0, 4.0), (7.5, 4.0)],
        "Entry": [(7.5, 4.0), (11.0, 4.0), (11.0, 5.2), (7.5, 5.2)],
        "Boat store": [(11.0, 0.0), (15.0, 0.0), (15.0, 3.0), (13.0, 5.2), (11.0, 5.2)],
    },
    "Upper floor": {
        "Bedroom 1": [(0.0, 0.0), (4.5, 0.0), (4.5, 4.0), (0.0, 4.0)],
        "Bath": [(4.5, 0.0), (7.0, 0.0), (7.0, 2.5), (4.5, 2.5)],
        "Bedroom 2": [(7.0, 0.0), (11.0, 0.0), (11.0, 5.2), (8.5, 5.2), (8.5, 2.5), (7.0, 2.5)],
        "Landing": [(0.0, 4.0), (4.5, 4.0), (4.5, 2.5), (8.5, 2.5), (8.5, 5.2), (0.0, 5.2)],
    },
}


def polygon_area(points):
    """Area enclosed by a polygon (shoelace formula)."""
    twice_area = 0.0
    for (x0, y0), (x1, y1) in zip(points, points[1:] + points[:1]):
        twice_area += x0 * y1 - x1 * y0
    return abs(twice_area) / 2.0


def main():
    print("Lake house area take-off (m2)")
    total = 0.0
    for level, rooms in PLAN.items():
        print(level)
        level_area = 0.0
        for room, outline in rooms.items():
            area = polygon_area(outline)
            level_area += area
            print(f"  {room:<12}{area:8.2f}")
        print(f"  {'Subtotal':<12}{level_area:8.2f}")
        total += level_area
    print(f"{'Total':<14}{total:8.2f}")


main()
