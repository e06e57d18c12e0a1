; A small plate with one rounded corner.
M73 P0 (start 'Example plate')
M70 P2 (Heating up)
G21
G90
M104 S200 T0
M109 S60
M105
G162 X Y
G161 Z
G92 X0 Y0 Z0 A0
G1 Z0.3 F600
G1 X20 Y0 E1 F1200
G1 X20 Y10 E2
G3 X10 Y20 I-10 J0
G1 X0 Y20 E4
G1 X0 Y0 E5
M73 P100
M2 (done)
